using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// The command to configure an event channel
    /// </summary>
    public class ConfigureEventChannel : ChannelIndexCommand, IVersionLimited
    {
        /// <summary>
        /// True if enabled
        /// </summary>
        public FieldFlag Enabled { get { return Fields[0] as FieldFlag; } }

        /// <summary>
        /// The type of sensor
        /// </summary>
        public FieldExtendedEventSensorType SensorType { get { return (FieldExtendedEventSensorType)Fields[1]; } }

        /// <summary>
        /// True if messaging enabled for this channel
        /// </summary>
        public FieldFlag MessagingEnabledFlag { get { return Fields[2] as FieldFlag; } }

        /// <summary>
        /// The time between log entries
        /// </summary>
        public FieldTimeInterval LoggingInterval { get { return (FieldTimeInterval)Fields[3]; } }

        /// <summary>
        /// The time between min/max data
        /// </summary>
        public FieldTimeInterval MinMaxSampleInterval { get { return (FieldTimeInterval)Fields[4]; } }

        /// <summary>
        /// The time between data sent over SMS
        /// </summary>
        public FieldTimeInterval SMSDataInterval { get { return (FieldTimeInterval)Fields[5]; } }

        /// <summary>
        /// The calibration factor for this channel
        /// </summary>
        public FieldFloat CalibrationFactor { get { return Fields[6] as FieldFloat; } }

        /// <summary>
        /// The rate logging enumeration
        /// </summary>
        public FieldRateLoggingEnum RateLoggingEnumerator { get { return Fields[7] as FieldRateLoggingEnum; } }


        /// <summary>
        /// The Sensor number associated with the channel used to trigger this event channel
        /// </summary>
        public FieldUInt8 SensorIndex { get { return Fields[8] as FieldUInt8; } }

        /// <summary>
        /// The type of information to be sent for this channel
        /// </summary>
        public FieldSMSMessageType SMSMessageType { get { return Fields[9] as FieldSMSMessageType; } }

        /// <summary>
        /// The type of data associated with the channel, Ex: Pump Time
        /// </summary>
        public FieldLoggingFunctionEnum DataType { get { return Fields[10] as FieldLoggingFunctionEnum; } }
        /// <summary>
        /// The per-event units enumeration
        /// </summary>
        public FieldUnits PerEventUnits { get { return Fields[11] as FieldUnits; } }
        /// <summary>
        /// The logging units enumeration
        /// </summary>
        public FieldUnits LoggingUnits { get { return Fields[12] as FieldUnits; } }


        /// <summary>
        /// The command is only valid on loggers at or above the waste-water firmware version; older
        /// loggers should not be sent it.
        /// </summary>
        VersionInformation m_VersionInfo = new VersionInformation() { HasMin = true, MinVersion = DeltaLoggerConstants.WASTE_WATER_VERSION };

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigureEventChannel(ChannelIndex index) : base("CEC", index)
        {
            // Fields are added in the order the logger sends and expects them, and each property
            // above reads a fixed index, so inserting or reordering a field here shifts every
            // later property.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldExtendedEventSensorType());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldRateLoggingEnum());
            Fields.Add(new FieldUInt8());
            // The SMS message type defaults to the flow report until a value is parsed or set.
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Flow_10bit_report));
            Fields.Add(new FieldLoggingFunctionEnum());
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldUnits());
        }

        /// <summary>
        /// Information about this command's validity with respect to the logger's version
        /// </summary>
        public VersionInformation VersionInformation
        {
            get
            {
                return m_VersionInfo;
            }
        }
    }
}
