using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// An abstract command from which Doppler Commands can inherit
    /// </summary>
    public abstract class DopplerBaseCommand : DeltaCommand
    {
        /// <summary>
        /// True if the channel should be enabled for logging
        /// </summary>
        public abstract FieldFlag LoggingEnable { get; }
        /// <summary>
        /// True if the channel should be enabled for messaging
        /// </summary>
        public abstract FieldFlag MessagingEnabled { get; }
        /// <summary>
        /// Each doppler command maps these onto its own field indexes, letting callers treat depth,
        /// flow, temperature and velocity channels alike.
        /// </summary>
        public abstract FieldSMSMessageType SMSMessageType { get; }
        public abstract FieldLoggingFunctionEnum ChannelDescriptionEnum { get; }
        public abstract FieldUnits UnitsEnum { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandPrefix">the Prefix of the Command indicating what kind of parameter is being addressed</param>
        public DopplerBaseCommand(string commandPrefix) : base(commandPrefix, "#", "d")
        {
        }

    }        
}
