/*
 * Maps the comma-separated fields of a digital channel's "DCC" configuration to typed properties.
 * The constructor appends fields in wire order, and each property returns the field at a fixed
 * index, so inserting a field shifts every later property. Members marked override supply the
 * ChannelConfigCommand base with its shared settings from this layout. After construction the
 * channel function defaults to flow. CanSMSMessagesCompress checks the current values for the one
 * combination that allows compressed SMS.
 */
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class DigitalChannelConfiguration : ChannelConfigCommand
    {
        public override FieldFlag Enabled
        {
            // Each getter uses an as cast, so if a field of another type sits at that index, the
            // getter returns null rather than throwing.
            get { return Fields[0] as FieldFlag; }
		}

        public FieldDigitalType SensorType
        {
            get { return Fields[1] as FieldDigitalType; }
        }

        public FieldFlag ContinuousPower
        {
            get { return Fields[2] as FieldFlag; }
        }

        public FieldFlag VoltageDoubler
        {
            get { return Fields[3] as FieldFlag; }
        }

        public FieldFlag CombinePulseCounts
        {
            get { return Fields[4] as FieldFlag; }
        }

        public override FieldFlag MessagingEnabled
        {
            get { return Fields[5] as FieldFlag; }
        }

        public override FieldTimeInterval SampleInterval
        {
            get { return Fields[6] as FieldTimeInterval; }
        }

        public override FieldTimeInterval LogInterval
        {
            get { return Fields[7] as FieldTimeInterval; }
        }

        public override FieldTimeInterval MinMaxSampleInterval
        {
            get { return Fields[8] as FieldTimeInterval; }
        }

        public override FieldTimeInterval SMSDataInterval
        {
            get { return Fields[9] as FieldTimeInterval; }
        }

        public FieldTimeInterval EventLogMinimumPeriod
        {
            get { return Fields[10] as FieldTimeInterval; }
        }

        public FieldTimeInterval PulseIntervalTimingMinimumPeriod
        {
            get { return Fields[11] as FieldTimeInterval; }
        }
	//also known as M coefficients
        public FieldFloat FCALA
        {
            get { return Fields[12] as FieldFloat; }
        }
	//also known as C coefficients
        public FieldFloat FCALB
        {
            get { return Fields[13] as FieldFloat; }
        }

        public FieldRateLoggingEnum RateLoggingEnum
        {
            get { return Fields[14] as FieldRateLoggingEnum; }
        }

        public FieldUInt8 SensorIndex
        {
            get { return Fields[15] as FieldUInt8; }
        }

        public override FieldSMSMessageType SMSMessageType
        {
            get { return Fields[16] as FieldSMSMessageType; }
        }

        public override FieldLoggingFunctionEnum ChannelDescriptionEnum
        {
            get { return Fields[17] as FieldLoggingFunctionEnum; }
        }

        public override FieldUnits UnitsEnum
        {
            get { return Fields[18] as FieldUnits; }
        }

        public FieldUInt8 FlashFireWidth
        {
            get { return Fields[19] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire0
        {
            get { return Fields[20] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire1
        {
            get { return Fields[21] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire2
        {
            get { return Fields[22] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire3
        {
            get { return Fields[23] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire4
        {
            get { return Fields[24] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire5
        {
            get { return Fields[25] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire6
        {
            get { return Fields[26] as FieldUInt8; }
        }

        public FieldUInt8 FlashFire7
        {
            get { return Fields[27] as FieldUInt8; }
        }
        /// <summary>
        /// This is the last field, at index 28. It is added with ReadOnly priority, unlike the
        /// others.
        /// </summary>
        public override FieldFlag IsShadowChannel
        {
            get { return Fields[28] as FieldFlag; }
        }

        /// <summary>
        /// The command name, channel number and prefixes go to the base class. The sample reply
        /// below shows the field order that the Adds follow.
        /// </summary>
        public DigitalChannelConfiguration(int channelnumber, string strSendPrefix = "#", string strReceivePrefix = "d") : base("DCC", channelnumber, strSendPrefix, strReceivePrefix)
        {
            //d DCC1,1,0,0,0,0,0,15m,15m,03m,01m,01:00,15m,0.000000,0.000000,0,0,5,15,Flow,m3,050,030,000,000,000,000,000,000,0,0
            Fields.Add(new FieldFlag()); // Enabled
            Fields.Add(new FieldDigitalType());
            Fields.Add(new FieldFlag()); // Continuous Power
            Fields.Add(new FieldFlag()); // Voltage doubler
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            //6
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval()); // SMS Interval
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldTimeInterval());
            //12
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldRateLoggingEnum());
            Fields.Add(new FieldUInt8());
            // The SMS message type starts out as the 10-bit flow report.
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Flow_10bit_report));
            Fields.Add(new FieldLoggingFunctionEnum());
            //18
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldUInt8());
            //Flashfire values
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldUInt8());
            //28
            Fields.Add(new FieldFlag() { Priority = FieldPriority.ReadOnly });

            // This runs after every Add because ChannelDescriptionEnum reads Fields[17]. Before
            // that field exists, the index would be past the end of the list.
            this.ChannelDescriptionEnum.Value = LoggingFunctionEnum.flw;
        }

		/// <summary>
		/// Determine if SMS can use compression
		/// </summary>
		/// <returns>True: The settings are suitable for compression</returns>
		public bool CanSMSMessagesCompress()
		{
			// All five conditions must hold: a fifteen-minute SMS interval, the flow function,
			// cubic metre units, the channel enabled and messaging enabled. Any other interval,
			// function or unit gives false.
			if (this.SMSDataInterval.Value == TimeInterval.FIFTEEN_MIN &&
				this.ChannelDescriptionEnum.Value == LoggingFunctionEnum.flw &&
				this.UnitsEnum.Value == DataUnitsEnum.Volumetric_m3 &&
				this.Enabled.Value.Value &&
				this.MessagingEnabled.Value.Value)
				return true;

			return false;
		}

        /// <summary>
        /// Adds no checks of its own, so the result and the error come straight from the base
        /// parse.
        /// </summary>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            return base.OnParse(strCommand, out error);
        }
    }
}
