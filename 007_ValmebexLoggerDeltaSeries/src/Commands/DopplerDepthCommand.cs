using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command to communicate with a logger about a DSD channel (Doppler Depth Sensor)
    /// </summary>
    public class DopplerDepthCommand : DopplerBaseCommand
    {
        /// <summary>
        /// True if this channel should be enabled
        /// </summary>
        public override FieldFlag LoggingEnable { get { return (FieldFlag)Fields[0]; } }

        /// <summary>
        /// True if this channel should be sent in messages
        /// </summary>
        public override FieldFlag MessagingEnabled { get { return (FieldFlag)Fields[1]; } }
        /// <summary>
        /// Each getter is bound to the index at which the constructor adds the field; keep both in
        /// step.
        /// </summary>
        public override FieldSMSMessageType SMSMessageType { get { return (FieldSMSMessageType)Fields[2]; } }
        public FieldFloat CAL { get { return (FieldFloat)Fields[3]; } }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return (FieldLoggingFunctionEnum)Fields[4]; } }
        public override FieldUnits UnitsEnum { get { return (FieldUnits)Fields[5]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public DopplerDepthCommand() : base("DSD")
        {
            // Order is the logger's field order: logging flag, messaging flag, message type,
            // calibration, description, units.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Generic_10bit_report));
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldLoggingFunctionEnum());
            Fields.Add(new FieldUnits());
        }
    }        
}
