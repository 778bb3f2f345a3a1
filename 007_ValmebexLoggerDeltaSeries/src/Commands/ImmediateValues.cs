/*
 * Parses the read-only IMV response into 25 fields and regroups them into per-channel objects. The
 * first eight fields hold two digital channels of four fields each: value, units, sub-channel
 * value and sub-channel units. Fields 8 to 21 hold seven analogue value/units pairs. Fields 22 to
 * 24 are single floats read by the battery and signal properties. OnParse runs the base field
 * parse, rebuilds both channel lists from the parsed fields and raises PropertyChanged for the two
 * array properties.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Valmebex.Logger.DeltaSeries.Fields;

    /// <summary>
    /// Holds the immediate values
    /// </summary>
    public class ImmediateValues : DeltaCommand, INotifyPropertyChanged
    {
        #region Members/Properties

	    /// <summary>
	    /// Cleared and refilled on every successful parse. The array property below returns a new
	    /// copy on each read, so a caller holding an older array does not see later parses.
	    /// </summary>
	    public List<AnalogueChannelValue> m_AnalogValues = new List<AnalogueChannelValue>();
        public AnalogueChannelValue[] AnalogueValues
        {
            get { return m_AnalogValues.ToArray(); }
        }

        public List<DigitalChannelValue> m_DigitalValues = new List<DigitalChannelValue>();
        public DigitalChannelValue[] DigitalValues
        {
            get { return m_DigitalValues.ToArray(); }
        }

        public FieldFloat LoggerBatteryVolts
        {
            // Index 22 comes right after the 22 alternating float/units fields that the channels
            // use.
            get { return Fields[22] as FieldFloat; }
        }

        public FieldFloat ExternalBatteryVolts
        {
            get { return Fields[23] as FieldFloat; }
        }

        public FieldFloat SignalStrength
        {
            get { return Fields[24] as FieldFloat; }
        }

        public bool HasReceivedData
        {
            get; set;
        }
        #endregion

        #region Constructor

	    /// <summary>
	    /// Fields are added in the exact order that the index arithmetic in the sort methods and
	    /// the properties relies on. Inserting or reordering a field shifts every index after it.
	    /// </summary>
	    public ImmediateValues(string strSendPrefix, string strReceivePrefix) : base("IMV", strSendPrefix, strReceivePrefix)
        {
            HasReceivedData = false;
            IsReadOnly = true;
            
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldUnits());
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldFloat(0f));
            Fields.Add(new FieldFloat(0f));
        }

        #endregion

        /// <summary>
        /// Returns true for any non-empty string. The sort methods treat an empty entry between two
        /// commas as an absent channel.
        /// </summary>
        bool CheckIfNotNull(string input)
        {
            return input.Length > 0;
        }

        /// <summary>
        /// Given the basic configuration of Digital and Analogues of the instrument, parse the immediate values into the typed AnalogueChannelValues and DigitialChannelValues
        /// in decending order
        /// </summary>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // Remove NAN's
            string strWithoutNan = strCommand.Replace("NAN", "");

            // The base parse sees the text with "NAN" removed, so a NaN reading arrives there as
            // an empty value. The split below is taken from the unaltered command.
            if (base.OnParse(strWithoutNan, out error))
            {
                // The split must have at least 21 entries, because the analogue loop reads up to
                // index 20. A shorter response throws IndexOutOfRangeException here instead of
                // returning false.
                string[] split = RemovePrefix(strCommand).Split(',');

                // Digital channels occupy split positions 0 to 7 and analogue channels 8 to 21,
                // matching the field indices.
                SortDigitalValues(split, 2);
                SortAnalogueValues(split, 7);

                // Update the 'Values'
                NotifyPropertyChanged("AnalogueValues");
                NotifyPropertyChanged("DigitalValues");

                // Sets the flag and returns true in one step. A failed parse leaves
                // HasReceivedData and both lists as they were.
                return HasReceivedData = true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the 'split' list of analogue values into a typed object, and adds them to the values collection 'm_AnalogValues'
        /// </summary>
        private void SortAnalogueValues(string[] split, int maxChannels)
        {
            m_AnalogValues.Clear();

            for(int i = 0; i < maxChannels; i++)
            {
                // Analogue channel i sits after the eight digital fields: i = 0 gives index 8 and
                // i = 6 gives index 20, with its units at index + 1.
                int index = i * 2 + 8;
                bool exists = CheckIfNotNull(split[index]);

                if (exists)
                {
                    int channelNumber = i + 1;  // Based 1
                    AnalogueChannelValue analogue = new AnalogueChannelValue();

                    m_AnalogValues.Add(analogue);

                    analogue.ChannelIndex = channelNumber;
                    analogue.ValueExists = exists;
                    // The value comes from the parsed field, not from the raw split text. The
                    // split only decides whether the channel is listed.
                    analogue.Value = (Fields[index] as FieldFloat).Value;
                    analogue.Units = (Fields[index + 1] as FieldUnits).Value;
                }
            }
        }

        /// <summary>
        /// Sorts the 'split' list of digital values into a typed object, and adds them to the values collection 'm_DigitalValues'
        /// </summary>
        private void SortDigitalValues(string[] split, int maxChannels)
        {
            m_DigitalValues.Clear();

            for (int i = 0; i < maxChannels; i++ )
            {
                // Each digital channel spans four fields: i = 0 uses fields 0 to 3 and i = 1 uses
                // fields 4 to 7.
                int index = i * 4;
                bool exists = CheckIfNotNull(split[index]);

                if (exists)
                {
                    int channelNumber = i + 1;  // Based 1
                    DigitalChannelValue digital = new DigitalChannelValue();

                    m_DigitalValues.Add(digital);

                    digital.ChannelIndex = channelNumber;
                    digital.ValueExists = exists;
                    digital.Value = (float)Fields[index].Value;
                    // The sub-channel counts as present when its own entry at index + 2 is
                    // non-empty, independent of the main value test.
                    digital.HasSubChannel        = CheckIfNotNull(split[index + 2]);
                    digital.SubChannelValue = (float)Fields[index + 2].Value;
                    digital.Units           = (Fields[index + 1] as FieldUnits).Value;
                    digital.SubChannelUnits = (Fields[index + 3] as FieldUnits).Value;
                }
            }
        }

        #region INotifyPropertyChanged Members

        public void NotifyPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
