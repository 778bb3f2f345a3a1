/*
 * Holds a 24-value profile for one channel, with a command prefix made from a profile type code,
 * the profile number and the channel index. Parsing cuts the parameter text into fixed-width
 * chunks, six characters for hex data and three for ASCII data, and parses each chunk into one
 * nullable Float21 field. A change to any field's value is raised again as ProfileValueChanged,
 * carrying the field's position. Text output strips the commas from the base formatting so the
 * values run together in the same shape OnParse reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AlarmProfile : ChannelIndexCommand
    {
        /// <summary>
        /// Raised with the changed field's index in Fields and the new value as a double.
        /// </summary>
        public event EventHandler<ProfileValueChangedEventArgs> ProfileValueChanged;

        /// <summary>
        /// Holds the same field objects as Fields; ProfileValues returns a new array each call, but
        /// it refers to these shared objects.
        /// </summary>
        private List<FieldNullableFloat21> m_ProfileValues = new List<FieldNullableFloat21>();
        /// <summary>
        /// Overwritten by the constructor; it selects the chunk width used by SplitToFields and
        /// OnParse.
        /// </summary>
        private Float21DataType m_DataType = Float21DataType.HexCharacters;

        public FieldNullableFloat21[] ProfileValues
        {
            get
            {
                return m_ProfileValues.ToArray();
            }
        }

        public int Number
        {
            get;
            private set;
        }

        /// <summary>
        /// For example, AlarmProfile with number 2 gives "AP2", and ChannelIndexCommand then
        /// appends the channel index text. All 24 fields are hooked to AlarmProfile_ValueChanged
        /// before they are added.
        /// </summary>
        public AlarmProfile(ProfileType profileType, int number, ChannelIndex channelIndex, Float21DataType dataType)
            : base(ProfileTypeToString(profileType) + number.ToString(), channelIndex)
        {
            this.Number = number;
            m_DataType = dataType;
            for (int i = 0; i < 24; ++i)
            {
                FieldNullableFloat21 profileValue = new FieldNullableFloat21(dataType)
                {
                    Priority = FieldPriority.AlwaysNeverQuery
                };
                profileValue.ValueChanged += AlarmProfile_ValueChanged;
                this.Fields.Add(profileValue);
                m_ProfileValues.Add(profileValue);
            }
            IsVolatile = false;
            NotifyPropertyChanged("ProfileValues");
        }

        private static string ProfileTypeToString(ProfileType type)
        {
            switch (type)
            {
                case ProfileType.AlarmProfile:
                    return "AP";
                case ProfileType.HighEnvelopeProfile:
                    return "AEH";
                case ProfileType.LowEnvelopeProfile:
                    return "AEL";
                default:
                    // An unknown type yields an empty code, leaving only the number and channel
                    // index in the prefix.
                    return string.Empty;
            }
        }

        private void AlarmProfile_ValueChanged(object sender, ValueChangedEventsArgs<Float21?> e)
        {
            if (this.ProfileValueChanged != null)
            {
                this.ProfileValueChanged(this, new ProfileValueChangedEventArgs(
                     this.Fields.IndexOf(sender as FieldNullableFloat21), Convert.ToDouble((object)e.NewValue)));
            }
        }

        /// <summary>
        /// Any data type other than the two handled ones returns 0.
        /// </summary>
        public int GetCharsPerField(Float21DataType dataType)
        {
            int charsPerField = 0;
            switch (dataType)
            {
                case Float21DataType.HexCharacters:
                    charsPerField = 6;
                    break;
                case Float21DataType.ASCIICharacter:
                    charsPerField = 3;
                    break;
            }
            return charsPerField;
        }

        private string[] SplitToFields(string input)
        {
            int charsPerField = GetCharsPerField(m_DataType);
            List<string> fields = new List<string>();
            // The condition admits only whole chunks, so a partial tail is dropped; for example,
            // 14 hex characters yield two chunks of six.
            for (int i = 0; i + charsPerField - 1 < input.Length; i += charsPerField)
            {
                fields.Add(input.Substring(i, charsPerField));
            }
            return fields.ToArray();
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            bool hasParsed = true;

            error = new ValidCommandReport();

            if (this.StartsWith(strCommand))
            {
                string parameters = this.RemovePrefix(strCommand);

                // Empty parameters return false while error still holds the ValidCommandReport set
                // above.
                if (parameters.Length == 0)
                    return false;

                // Integer division: 144 hex characters give 24 fields. 147 characters also pass
                // this check, and SplitToFields ignores the 3 leftover characters.
                int numberOfFieldsToParse = parameters.Length / GetCharsPerField(m_DataType);
                if (numberOfFieldsToParse != Fields.Count)
                {
                    error = new ParameterCountErrorReport(strCommand, this, numberOfFieldsToParse, Fields.Count);
                    hasParsed = false;
                }
                else
                {
                    string[] commandFields = SplitToFields(parameters);

                    // Stops at the first field that fails to parse and reports its index.
                    for (int i = 0; i < this.Fields.Count; ++i)
                    {
                        if (!this.Fields[i].Parse(commandFields[i]))
                        {
                            error = new InvalidParameterErrorReport(strCommand, this, i);
                            hasParsed = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                error = new WrongPrefixErrorReport(strCommand, this);
                hasParsed = false;
            }

            return hasParsed;
        }

        override public string ToString()
        {
            // Removes every comma, including any in the prefix, so the field texts join without
            // separators.
            string ret = base.ToString().Replace(",", "");
            return ret;
        }     

        override public string ToString(CommandFormat format)
        {
            string ret = base.ToString(format).Replace(",", "");
            return ret;
        }
    }
}
