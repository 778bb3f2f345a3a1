using DalleRex.CommonData;

using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command to handle configuring doppler sensors in flashLite
    /// </summary>
    public class DopplerSensorCommand : ChannelConfigCommand
    {
        /// <summary>
        /// The override modifier is written before the doc comment here and on later members; the
        /// comment still belongs to the property below.
        /// </summary>
        override
        /// <summary>
        /// True if the channel is enabled
        /// </summary>
        public FieldFlag Enabled { get { return (FieldFlag)Fields[0]; } }
        /// <summary>
        /// The type of doppler sensor
        /// </summary>
        public FieldDopplerSensorType SensorType { get { return (FieldDopplerSensorType)Fields[1]; } }
        /// <summary>
        /// Indexes 2 and 3 sit between the sensor type and the intervals, so the interval
        /// properties start at index 4.
        /// </summary>
        public FieldFlag DepthSourceFlag { get { return (FieldFlag)Fields[2]; } }
        public FieldInt16 DepthDataChannel { get { return (FieldInt16)Fields[3]; } }

        override
        public FieldTimeInterval LogInterval { get { return (FieldTimeInterval)Fields[4]; } }
        override
        public FieldTimeInterval MinMaxSampleInterval { get { return (FieldTimeInterval)Fields[5]; } }
        override
        public FieldTimeInterval SMSDataInterval { get { return (FieldTimeInterval)Fields[6]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="channelnumber"></param>
        /// <param name="strSendPrefix">the Prefix of the Command indicating what kind of parameter is being addressed</param>
        /// <param name="strReceivePrefix">the Prefix of the Response for the given Command</param>
        public DopplerSensorCommand(int channelnumber,string strSendPrefix = "#",string strReceivePrefix="d") : base("DSC", channelnumber, strSendPrefix, strReceivePrefix)
        {
            // Seven fields in logger order; the base members that have no field here are answered
            // by the getters at the bottom.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldDopplerSensorType());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldInt16());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
        }

        /// <summary>
        /// These base members are not part of this command, so each read returns a new default
        /// field; values assigned to them are never sent or kept.
        /// </summary>
        override
        public FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return new FieldLoggingFunctionEnum(LoggingFunctionEnum.None); } }
        override
        public FieldFlag IsShadowChannel { get { return new FieldFlag(); } }
        override
        public FieldFlag MessagingEnabled { get { return new FieldFlag(); } }
        override
        public FieldTimeInterval SampleInterval { get { return new FieldTimeInterval(); } }
        override
        public FieldSMSMessageType SMSMessageType { get { return new FieldSMSMessageType(MessageTypeCode.None); } }
        public override FieldUnits UnitsEnum { get { return new FieldUnits(); } }
    }        
}
