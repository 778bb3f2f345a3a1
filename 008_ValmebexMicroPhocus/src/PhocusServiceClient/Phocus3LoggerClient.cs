namespace Valmebex.MicroPhocus.PhocusServiceClient {
    using System;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    
    
    /// <summary>
    /// Request of IPhocus3Logger.GetUserID: the remote account's credentials.
    /// </summary>
    [MessageContract(WrapperName="GetUserID", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetUserIDRequest {
        
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)]
        public string Username;
        
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)]
        public string Password;
    }
    
    /// <summary>
    /// Reply of IPhocus3Logger.GetUserID: the user's id, and valid below 0 when the credentials are refused.
    /// </summary>
    [MessageContract(WrapperName="GetUserIDResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetUserIDResponse {
        
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)]
        public Guid GetUserIDResult;
        
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)]
        public int valid;
    }
    
    /// <summary>
    /// Client of the logger service; the endpoint comes from the "PhocusServiceClient.IPhocus3Logger"
    /// client entry of the application's system.serviceModel configuration.
    /// </summary>
    public partial class Phocus3LoggerClient : ClientBase<IPhocus3Logger> {
        
        /// <remarks>
        /// The client entry is looked up here and the channel built from its binding configuration
        /// and address: Mono resolves a contract named in the configuration by scanning the types of
        /// every loaded assembly, which fails on an assembly holding WPF types.
        /// </remarks>
        public Phocus3LoggerClient() :
                base(new BasicHttpBinding(ConfiguredEndpoint().BindingConfiguration), new EndpointAddress(ConfiguredEndpoint().Address)) {
        }
        
        private static ChannelEndpointElement ConfiguredEndpoint() {
            ClientSection client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            foreach (ChannelEndpointElement endpoint in client.Endpoints)
                if (endpoint.Contract == "PhocusServiceClient.IPhocus3Logger")
                    return endpoint;
            throw new InvalidOperationException("No client endpoint for PhocusServiceClient.IPhocus3Logger in the configuration.");
        }
        
        public Guid GetUserID(string Username, string Password, out int valid) {
            GetUserIDResponse retVal = base.Channel.GetUserID(new GetUserIDRequest() { Username = Username, Password = Password });
            valid = retVal.valid;
            return retVal.GetUserIDResult;
        }
        
        public bool UploadConfig(int serial, SyvoVia.Models.ConfigDataTransfer config) {
            return base.Channel.UploadConfig(serial, config);
        }
    }
}
