/*
 * Represents one analogue channel's capability as a flags enum mapped to short text.
 * InternalPressure is written as P, every other value as its decimal byte, and 0 means None. The
 * Has properties test individual flags, and IsGeneric is true when more than one of current,
 * millivolt and voltage is present. Every value change raises notifications for all of the derived
 * properties so that bound views stay current.
 */
using System;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldAnalogChannelDescriptor : Field<AnalogueChannelCapability>
	{
		public FieldAnalogChannelDescriptor()
		{
            // Starts as InternalPressure and accepts it, so a new descriptor begins with no
            // pending change.
            Value = AnalogueChannelCapability.InternalPressure;
            AcceptChanges();
		}

        public bool IsGeneric 
        { 
            get 
            {
                int i = 0;
                if (HasCurrent) i++;
                if (HasMilliVolt) i++;
                if (HasVoltage) i++;
                return i > 1;
            }
        }

        public bool HasVoltage { get { return Convert.ToBoolean(Value & AnalogueChannelCapability.Voltage) && Value != AnalogueChannelCapability.None; } }

        public bool HasCurrent { get { return Convert.ToBoolean(Value & AnalogueChannelCapability.Current) && Value != AnalogueChannelCapability.None; } }

        /// <summary>
        /// InternalPressure also counts as millivolt capability.
        /// </summary>
        public bool HasMilliVolt {
            get 
            {
                return (Convert.ToBoolean(Value & AnalogueChannelCapability.MilliVolt) ||
                        Convert.ToBoolean(Value & AnalogueChannelCapability.InternalPressure)) 
                        && Value != AnalogueChannelCapability.None; 
            } 
        }

        public bool IsInternal { get { return Convert.ToBoolean(Value & AnalogueChannelCapability.InternalPressure); } }

        public bool IsAvaliable { get { return Value != AnalogueChannelCapability.None; } }

		protected override bool OnParse(string strField)
		{ 
			bool ret = true;
			try
			{
                // P in either case is rewritten to the number 80 and then parsed like any other
                // value.
                if (strField.ToUpper() == "P") // P
                    strField = 80.ToString();

                if (strField == "0")
                    Value = AnalogueChannelCapability.None;
                else
				{
					// Enum.Parse accepts either a name or a number. Input it rejects, including
					// null, makes the method return false and leaves Value unchanged.
					AnalogueChannelCapability val = (AnalogueChannelCapability)Enum.Parse(typeof(AnalogueChannelCapability), strField);
					Value = val;
				}
			}
			catch
			{
				ret = false;
			}
			return ret;
		}

		protected override string OnToString()
		{
			string strField = string.Empty;
            // Only an exact InternalPressure is written as P. Combined flags are written as their
            // byte number.
            if (Value == AnalogueChannelCapability.InternalPressure) 
                return "P";

            strField = ((byte)Value).ToString();
			return strField;
		}

        protected override bool OnHasChanges()
        {
            return Value != OriginalValue;
        }

        protected override void OnValueChanged(object oldValue, object newValue, bool isParsing)
        {
            base.OnValueChanged(oldValue, newValue, isParsing);
            NotifyPropertyChanged("IsGeneric");
            NotifyPropertyChanged("HasVoltage");
            NotifyPropertyChanged("HasCurrent");
            NotifyPropertyChanged("HasMilliVolt");
            NotifyPropertyChanged("IsInternal");
        }
	}
}
