using PrimeSeries.ModemInterface;

using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command to communicate with a logger about a DSV channel (Doppler Velocity)
    /// </summary>
    public class DopplerVelocityCommand : DopplerBaseCommand
    {
        /// <summary>
        /// True if channel should me enabled
        /// </summary>
        public override FieldFlag LoggingEnable { get { return (FieldFlag)Fields[0]; } }
        /// <summary>
        /// True if this channel should be sent in flashLINK messages
        /// </summary>
        public override FieldFlag MessagingEnabled { get { return (FieldFlag)Fields[1]; } }
        /// <summary>
        /// Same layout as the depth command: calibration at index 3 before description and units.
        /// </summary>
        public override FieldSMSMessageType SMSMessageType { get { return (FieldSMSMessageType)Fields[2]; } }
        public FieldFloat CAL { get { return (FieldFloat)Fields[3]; } }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return (FieldLoggingFunctionEnum)Fields[4]; } }
        public override FieldUnits UnitsEnum { get { return (FieldUnits)Fields[5]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public DopplerVelocityCommand() : base("DSV")
        {
            // Field order must match the indexes read by the properties above.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Generic_10bit_report));
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldLoggingFunctionEnum());
            Fields.Add(new FieldUnits());
        }
    }        
}
