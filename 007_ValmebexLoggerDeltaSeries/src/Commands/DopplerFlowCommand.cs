using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command to communicate with a logger about a Doppler Flow sensor (DSF)
    /// </summary>
    public class DopplerFlowCommand : DopplerBaseCommand
    {
        /// <summary>
        /// True if the the channel is enabled.
        /// </summary>
        public override FieldFlag LoggingEnable { get { return (FieldFlag)Fields[0]; } }
        /// <summary>
        /// True if this channel should be sent in flashLINK messages
        /// </summary>
        public override FieldFlag MessagingEnabled { get { return (FieldFlag)Fields[1]; } }
        /// <summary>
        /// Pipe area source, diameter and sensor offset lie between the messaging flag and the
        /// message type, so message type is at index 5 here, not 2 as in the other doppler
        /// commands.
        /// </summary>
        public FieldInt32 PipeAreaSource { get { return (FieldInt32)Fields[2]; } }
        public FieldFloat PipeDiameter { get { return (FieldFloat)Fields[3]; } }
        public FieldFloat SensorOffset { get { return (FieldFloat)Fields[4]; } }
        public override FieldSMSMessageType SMSMessageType { get { return (FieldSMSMessageType)Fields[5]; } }
        public FieldFloat CAL { get { return (FieldFloat)Fields[6]; } }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return (FieldLoggingFunctionEnum)Fields[7]; } }
        public override FieldUnits UnitsEnum { get { return (FieldUnits)Fields[8]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public DopplerFlowCommand() : base("DSF")
        {
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldInt32());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Generic_10bit_report));
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldLoggingFunctionEnum());
            // Units default to USInline, unlike the other doppler commands, which start with
            // default units.
            Fields.Add(new FieldUnits(DataUnitsEnum.USInline));
        }
    }        
}
