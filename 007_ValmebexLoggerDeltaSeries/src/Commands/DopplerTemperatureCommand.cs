using PrimeSeries.ModemInterface;

using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command to communicate with a logger about a DST channel (Doppler Temperature)
    /// </summary>
    public class DopplerTemperatureCommand : DopplerBaseCommand
    {
        /// <summary>
        /// True if this channel should be enabled
        /// </summary>
        public override FieldFlag LoggingEnable { get { return (FieldFlag)Fields[0]; } }
        /// <summary>
        /// True if this channel should be sent in flashLINK messages
        /// </summary>
        public override FieldFlag MessagingEnabled { get { return (FieldFlag)Fields[1]; } }
        /// <summary>
        /// Temperature has no calibration field, so description and units sit one index lower than
        /// in the depth and velocity commands.
        /// </summary>
        public override FieldSMSMessageType SMSMessageType { get { return (FieldSMSMessageType)Fields[2]; } }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return (FieldLoggingFunctionEnum)Fields[3]; } }
        public override FieldUnits UnitsEnum { get { return (FieldUnits)Fields[4]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public DopplerTemperatureCommand() : base("DST")
        {
            // Five fields in logger order; the getters above depend on exactly these positions.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Generic_10bit_report));
            Fields.Add(new FieldLoggingFunctionEnum());
            Fields.Add(new FieldUnits());
        }
    }        
}
