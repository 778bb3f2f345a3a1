using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.ErrorReporting;
using Valmebex.Logger.DeltaSeries.Fields;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalleRex.CommonData;
 
namespace Valmebex.Logger.DeltaSeries.Commands
{
    // Format:
    //    d1,du1,s1,su1,d2,du2,s2,su2,p1,u1,p2,u2,p3,u3,p4,u4,p5,u5,p6,u6,p7,u7,f1,f2,f3 //just the data, there is no IDV prefix
    //    Value for digital channel, its units, sub channel value and its units - put null in the field to show not avaliable
    //    Value for analogue channel - put null in the field to show not avaliable
    //    Doppler - up to 3 values (velocity,temperature, flow)

    public class ImmediateDerivedValues : DeltaCommand, INotifyPropertyChanged, IVersionLimited
    {
        public ImmediateDerivedValues()
            : base("IDV", "#", "d")
        {
            this.HasReceivedData = false;
            this.IsReadOnly = true;

            //25 fields that are fixed!
            this.Fields.Add(new FieldFloat(0)); //d1
            this.Fields.Add(new FieldUnits());  //du1
            this.Fields.Add(new FieldFloat(0)); //s1
            this.Fields.Add(new FieldUnits());  //su1
            this.Fields.Add(new FieldFloat(0)); //d2
            this.Fields.Add(new FieldUnits());  //du2
            this.Fields.Add(new FieldFloat(0)); //s2
            this.Fields.Add(new FieldUnits());  //su2

            this.Fields.Add(new FieldFloat(0)); //p1
            this.Fields.Add(new FieldUnits());  //u1
            this.Fields.Add(new FieldFloat(0)); //p2
            this.Fields.Add(new FieldUnits());  //u2
            this.Fields.Add(new FieldFloat(0)); //p3
            this.Fields.Add(new FieldUnits());  //u3
            this.Fields.Add(new FieldFloat(0)); //p4
            this.Fields.Add(new FieldUnits());  //u4
            this.Fields.Add(new FieldFloat(0)); //p5
            this.Fields.Add(new FieldUnits());  //u5
            this.Fields.Add(new FieldFloat(0)); //p6
            this.Fields.Add(new FieldUnits());  //u6
            this.Fields.Add(new FieldFloat(0)); //p7
            this.Fields.Add(new FieldUnits());  //u7

            //The Doppler standard extension  (do not edit these numbers! fields '22,23,24' are specific)
            this.Fields.Add(new FieldFloat(0)); //f1, doppler velocity
            this.Fields.Add(new FieldFloat(0)); //f2, doppler temperature
            this.Fields.Add(new FieldFloat(0)); //f3, doppler flow
        }

        public new void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the analogue values sorted from the fields
        /// </summary>
        public List<AnalogueChannelValue> m_AnalogValues = new List<AnalogueChannelValue>();

        /// <summary>
        /// Returns the analogue channel data as an array
        /// </summary>
        public AnalogueChannelValue[] AnalogueValues
        {
            get
            {
                return m_AnalogValues.ToArray();
            }
        }

        /// <summary>
        /// Holds the digital values sorted from the fields
        /// </summary>
        public List<DigitalChannelValue> m_DigitalValues = new List<DigitalChannelValue>();

        /// <summary>
        /// Returns the digital channel data as an array
        /// </summary>
        public DigitalChannelValue[] DigitalValues
        {
            get
            {
                return m_DigitalValues.ToArray();
            }
        }

        public FieldFloat DopplerVelocity
        {
            get
            {
                return Fields[22] as FieldFloat;
            }
        }

        public FieldFloat DopplerTemperature
        {
            get
            {
                return Fields[23] as FieldFloat;
            }
        }

        public FieldFloat DopplerFlow
        {
            get
            {
                return Fields[24] as FieldFloat;
            }
        }

        public bool HasReceivedData { get; set; }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            var cleancommand = strCommand.Replace("NAN", "");
            if (base.OnParse(cleancommand, out error))
            {
                /* Split the data into its parts */
                var parts = RemovePrefix(cleancommand).Split(',');

                /* Sort the digital channel values.                       
                   -----------------------------------
                   The AWLRRDR only has 2 digital inputs  */
                SortDigitalValues(parts, 2);

                /* Sort the analogue channel values.                       
                   -----------------------------------
                   The AWLRRDR only has 7 analogue inputs  */
                SortAnalogueValues(parts, 7);


                this.NotifyPropertyChanged("AnalogueValues");
                this.NotifyPropertyChanged("DigitalValues");
                return this.HasReceivedData = true;
            }
            return false;
        }

        private void SortAnalogueValues(string[] split, int maxChannels)
        {
            //start
            this.m_AnalogValues.Clear();

            //put the raw data into an arrayable structure
            for (int i = 0; i < maxChannels; i++)
            {
                int idx = (i * 2) + 8; //the first 8 parts are the digital data
                bool has_data = !string.IsNullOrEmpty(split[idx]);
                if (has_data)
                {
                    int channel = i + 1; //used to store channel number
                    AnalogueChannelValue avalue = new AnalogueChannelValue();
                    m_AnalogValues.Add(avalue);

                    avalue.ChannelIndex = channel;
                    avalue.ValueExists = has_data;
                    avalue.Value = (this.Fields[idx] as FieldFloat).Value;
                    avalue.Units = (this.Fields[idx + 1] as FieldUnits).Value;
                }
            }
        }

        private void SortDigitalValues(string[] split, int maxChannels)
        {
            //start
            this.m_DigitalValues.Clear();

            //put the raw data into an arrayable structure
            for (int i = 0; i < maxChannels; i++)
            {
                int idx = i * 4; //each digital channel has 4 parts
                bool has_data = !string.IsNullOrEmpty(split[idx]);
                if (has_data)
                {
                    int channel = i + 1; //used to store channel number
                    DigitalChannelValue dvalue = new DigitalChannelValue();
                    m_DigitalValues.Add(dvalue);

                    dvalue.ChannelIndex = channel;
                    dvalue.ValueExists = has_data;
                    dvalue.Value = (float)this.Fields[idx].Value;
                    dvalue.HasSubChannel = !string.IsNullOrEmpty(split[idx + 2]);
                    dvalue.SubChannelValue = (float)(this.Fields[idx + 2].Value);

                    dvalue.Units = (this.Fields[idx + 1] as FieldUnits).Value;
                    dvalue.SubChannelUnits = (this.Fields[idx + 3] as FieldUnits).Value;
                }
            }
        }

        public VersionInformation VersionInformation
        {
            get { return new VersionInformation() { MinVersion = DeltaLoggerConstants.WASTE_WATER_VERSION, HasMin = true }; }
        }
    }
}
