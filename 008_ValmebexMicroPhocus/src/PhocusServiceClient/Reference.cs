namespace Valmebex.MicroPhocus.PhocusServiceClient {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// Enum TransmissionReportEnum
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TransmissionReportEnum", Namespace="http://schemas.datacontract.org/2004/07/")]
    public enum TransmissionReportEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 78,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Periodic = 80,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Monthly = 77,
    }
    
    /// <summary>
    /// Enum LoggerLoggerType
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Logger.LoggerType", Namespace="http://schemas.datacontract.org/2004/07/PhocusDatabase")]
    [System.FlagsAttribute()]
    public enum LoggerLoggerType : byte {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PhocusHR = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PhocusSMS = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Phocus3 = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Phocus3M = 4,
    }
    
    /// <summary>
    /// ServiceContract attribute PhocusServiceClient.IPhocus3Logger
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PhocusServiceClient.IPhocus3Logger")]
    public interface IPhocus3Logger {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLogger", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggerResponse")]
        SyvoVia.Models.LoggerDataTransfer DownloadLogger(System.Guid UserID, int serial_number, System.DateTime Begin, System.DateTime End);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLogger", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggerResponse")]
        System.Threading.Tasks.Task<SyvoVia.Models.LoggerDataTransfer> DownloadLoggerAsync(System.Guid UserID, int serial_number, System.DateTime Begin, System.DateTime End);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownLoadLoggersForUser", ReplyAction="http://tempuri.org/IPhocus3Logger/DownLoadLoggersForUserResponse")]
        SyvoVia.Models.LoggerDataTransfer[] DownLoadLoggersForUser(System.Guid UserID, Valmebex.MicroPhocus.PhocusServiceClient.LoggerLoggerType Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownLoadLoggersForUser", ReplyAction="http://tempuri.org/IPhocus3Logger/DownLoadLoggersForUserResponse")]
        System.Threading.Tasks.Task<SyvoVia.Models.LoggerDataTransfer[]> DownLoadLoggersForUserAsync(System.Guid UserID, Valmebex.MicroPhocus.PhocusServiceClient.LoggerLoggerType Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLoggersBetweenDates", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggersBetweenDatesResponse")]
        SyvoVia.Models.LoggerDataTransfer[] DownloadLoggersBetweenDates(System.Guid UserID, System.DateTime Begin, System.DateTime End);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLoggersBetweenDates", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggersBetweenDatesResponse")]
        System.Threading.Tasks.Task<SyvoVia.Models.LoggerDataTransfer[]> DownloadLoggersBetweenDatesAsync(System.Guid UserID, System.DateTime Begin, System.DateTime End);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLoggersForUserBetweenDates", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggersForUserBetweenDatesResponse")]
        SyvoVia.Models.LoggerDataTransfer[] DownloadLoggersForUserBetweenDates(System.Guid UserID, System.DateTime Begin, System.DateTime End, Valmebex.MicroPhocus.PhocusServiceClient.LoggerLoggerType Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/DownloadLoggersForUserBetweenDates", ReplyAction="http://tempuri.org/IPhocus3Logger/DownloadLoggersForUserBetweenDatesResponse")]
        System.Threading.Tasks.Task<SyvoVia.Models.LoggerDataTransfer[]> DownloadLoggersForUserBetweenDatesAsync(System.Guid UserID, System.DateTime Begin, System.DateTime End, Valmebex.MicroPhocus.PhocusServiceClient.LoggerLoggerType Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/GetUserID", ReplyAction="http://tempuri.org/IPhocus3Logger/GetUserIDResponse")]
        Valmebex.MicroPhocus.PhocusServiceClient.GetUserIDResponse GetUserID(Valmebex.MicroPhocus.PhocusServiceClient.GetUserIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/GetUserID", ReplyAction="http://tempuri.org/IPhocus3Logger/GetUserIDResponse")]
        System.Threading.Tasks.Task<Valmebex.MicroPhocus.PhocusServiceClient.GetUserIDResponse> GetUserIDAsync(Valmebex.MicroPhocus.PhocusServiceClient.GetUserIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/UploadLoggerToDatabase", ReplyAction="http://tempuri.org/IPhocus3Logger/UploadLoggerToDatabaseResponse")]
        string UploadLoggerToDatabase(SyvoVia.Models.LoggerDataTransfer[] LoggersToUpload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/UploadLoggerToDatabase", ReplyAction="http://tempuri.org/IPhocus3Logger/UploadLoggerToDatabaseResponse")]
        System.Threading.Tasks.Task<string> UploadLoggerToDatabaseAsync(SyvoVia.Models.LoggerDataTransfer[] LoggersToUpload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/UploadConfig", ReplyAction="http://tempuri.org/IPhocus3Logger/UploadConfigResponse")]
        bool UploadConfig(int serial, SyvoVia.Models.ConfigDataTransfer config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPhocus3Logger/UploadConfig", ReplyAction="http://tempuri.org/IPhocus3Logger/UploadConfigResponse")]
        System.Threading.Tasks.Task<bool> UploadConfigAsync(int serial, SyvoVia.Models.ConfigDataTransfer config);
    }
}

namespace SyvoVia.Models {
    
    
    /// <summary>
    /// Enum TransmissionReportEnum
    /// </summary>
    public enum TransmissionReportEnum : int {
        
        None = 78,
        
        Periodic = 80,
        
        Monthly = 77,
    }
}
