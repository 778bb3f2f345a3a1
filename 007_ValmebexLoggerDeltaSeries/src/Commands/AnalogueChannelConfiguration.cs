/*
 * Models one analogue channel's ACC configuration record as 19 positional fields, exposed through
 * typed properties that index into Fields. Construction sets the channel description to
 * TemperatureDegC and then subscribes to its changes, so a later description change can swap the
 * units for one the description permits. CanSMSMessagesCompress combines five of these settings
 * into a single yes-or-no answer. Parsing and formatting are left entirely to
 * ChannelConfigCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Fields;
using DalleRex.CommonData;
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AnalogueChannelConfiguration : ChannelConfigCommand
    {
        private bool m_IsEnabledChanging = false;

        /// <summary>
        /// The channel number and "ACC" go to ChannelConfigCommand; the prefixes default to "#" and
        /// "d".
        /// </summary>
        public AnalogueChannelConfiguration(int channelnumber, string strSendPrefix = "#", string strReceivePrefix = "d")
            : base("ACC", channelnumber, strSendPrefix, strReceivePrefix)
        {
            // The index comments are the contract for the properties below; inserting or
            // reordering a field shifts every later property.
            Fields.Add(new FieldFlag());                //00 Enabled
            Fields.Add(new FieldAnalogSensorType());    //01 AnalogSensorType
            Fields.Add(new FieldFlag());                //02 SupplyPower
            Fields.Add(new FieldFlag()); //03
            Fields.Add(new FieldTimeInterval()); //04
            Fields.Add(new FieldTimeInterval()); //05
            Fields.Add(new FieldTimeInterval()); //06
            Fields.Add(new FieldTimeInterval()); //07

            // The user offset starts at float.MinValue, while parameter E0 starts at 0 and the
            // other floats use the default constructor.
            Fields.Add(new FieldFloat(float.MinValue)); //08 User Offset 
            Fields.Add(new FieldFloat()); //09 Autocal Offset
            Fields.Add(new FieldFloat(0)); //10 Parameter E0
            Fields.Add(new FieldFloat()); //11 Parameter E1
            Fields.Add(new FieldFloat()); //12 Parameter P0
            Fields.Add(new FieldFloat()); //13 Parameter P1

            Fields.Add(new FieldUInt8()); //14 Sensor Index
            Fields.Add(new FieldSMSMessageType(MessageTypeCode.Generic_10bit_report)); //15 Smsmessage type
            Fields.Add(new FieldLoggingFunctionEnum()); //16

            Fields.Add(new FieldUnits()); //17
            // Read-only flag at index 18, starting false, exposed as IsShadowChannel.
            Fields.Add(new FieldFlag(false) { Priority = FieldPriority.ReadOnly }); //18

            // The value is set before the handler is attached, so this initial assignment does not
            // trigger any unit correction.
            ChannelDescriptionEnum.Value = LoggingFunctionEnum.TemperatureDegC;
            ChannelDescriptionEnum.PropertyChanged += new PropertyChangedEventHandler(ChannelDescriptionEnum_PropertyChanged);
        }

        /// <summary>
        /// Returns true only when the SMS interval is fifteen minutes, the description is
        /// TemperatureDegC, the units are DegC, and both Enabled and MessagingEnabled are true;
        /// otherwise it returns false.
        /// </summary>
        public bool CanSMSMessagesCompress()
        {
            //The follinwing conditions must all be true for SMS messages to be compressed.
            if (SMSDataInterval.Value == TimeInterval.FIFTEEN_MIN
                && ChannelDescriptionEnum.Value == LoggingFunctionEnum.TemperatureDegC
                  && UnitsEnum.Value == DataUnitsEnum.DegC
                      && Enabled.Value == true
                          && MessagingEnabled.Value == true) return true;

            return false;
        }

        /// <summary>
        /// Runs on any property change of the description field, because it does not check
        /// e.PropertyName.
        /// </summary>
        void ChannelDescriptionEnum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changing ChannelDescription can have side-effect. This override ensures units are always acceptable.

            try
            {
                var descEnum = (LoggingFunctionEnum)ChannelDescriptionEnum.Value;
                var descType = new LoggingFunctionType(descEnum);
                // The description type supplies its default units, and those units supply the list
                // of units they can convert to.
                var defUnits = new DataUnitsType(descType.GetDefaultUnits());      // Get the default units for this description.
                var cguEnums = defUnits.GetConvertableUnits();                   // Get permitted conversion units for this.

                // If the current Units aren't acceptable for this description, take the first permitted unit from the conversion table.

                if (!new List<DataUnitsType>(cguEnums).Contains((DataUnitsType)UnitsEnum.Value))
                {
                    // If that conversion list is empty, the current units are left as they are.
                    if (cguEnums.Length > 0)
                    {
                        UnitsEnum.Value = (DataUnitsEnum)cguEnums[0];
                    }
                }
            }
            catch
            {
                // ignore exceptions due to unexpected config errors.
            }
        }

        /// <summary>
        /// Each property from here on returns the field object at a fixed index, so callers read
        /// and change settings through that object; the overrides supply members declared by
        /// ChannelConfigCommand.
        /// </summary>
        public override FieldFlag Enabled
        {
            get { return (FieldFlag)this.Fields[0]; }
        }

        public FieldAnalogSensorType SensorType
        {
            get { return (FieldAnalogSensorType)Fields[1]; }
        }

        public FieldFlag SupplyPower
        {
            get { return (FieldFlag)this.Fields[2]; }
        }

        public override FieldFlag MessagingEnabled
        {
            get { return (FieldFlag)this.Fields[3]; }
        }

        public override FieldTimeInterval SampleInterval
        {
            get { return (FieldTimeInterval)Fields[4]; }
        }

        public override FieldTimeInterval LogInterval
        {
            get { return (FieldTimeInterval)this.Fields[5]; }
        }

        public override FieldTimeInterval MinMaxSampleInterval
        {
            get { return (FieldTimeInterval)this.Fields[6]; }
        }

        public override FieldTimeInterval SMSDataInterval
        {
            get { return (FieldTimeInterval)this.Fields[7]; }
        }

        public FieldFloat UserOffset
        {
            get { return (FieldFloat)this.Fields[8]; }
        }

        public FieldFloat AutoCalOffset
        {
            get { return (FieldFloat)this.Fields[9]; }
        }

        public FieldFloat ParameterE0
        {
            get { return (FieldFloat)this.Fields[10]; }
        }

        public FieldFloat ParameterE1
        {
            get { return (FieldFloat)this.Fields[11]; }
        }

        public FieldFloat ParameterP0 { get { return ((FieldFloat)Fields[12]); } }

        public FieldFloat ParameterP1 { get { return ((FieldFloat)Fields[13]); } }
        public FieldUInt8 SensorIndex { get { return ((FieldUInt8)Fields[14]); } }
        public override FieldSMSMessageType SMSMessageType { get { return ((FieldSMSMessageType)Fields[15]); } }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum { get { return ((FieldLoggingFunctionEnum)Fields[16]); } }
        public override FieldUnits UnitsEnum { get { return ((FieldUnits)Fields[17]); } }
        public override FieldFlag IsShadowChannel
        {
            get
            {
                return ((FieldFlag)this.Fields[18]);
            }
        }

        /// <summary>
        /// Adds no behaviour beyond the base parse.
        /// </summary>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            return base.OnParse(strCommand, out error);
        }

        override public string ToString()
        {
            return base.ToString();
        }
    }
}
