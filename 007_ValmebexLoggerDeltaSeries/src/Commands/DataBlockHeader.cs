/*
 * Parses the "!" line that opens a data block: time, logging interval, data type, units and a GPS
 * position. DeltaBlockHeader already puts the channel and date at Fields[0] and Fields[1], so this
 * class's fields start at index 2. Lat and Lon turn the raw degrees-and-minutes floats into signed
 * decimal degrees. OnParse rejects a header whose interval is OFF once the base parse has filled
 * the fields.
 */
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.ErrorReporting;
using Valmebex.Logger.DeltaSeries.Fields;
using System;
using System.Globalization;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Used to declare the start of a datablock, holds meta data about the datablock
    /// </summary>
    public class DataBlockHeader : DeltaBlockHeader
    {
        /// <summary>
        /// Each Add here must stay in step with the fixed indexes read by the properties below.
        /// </summary>
        public DataBlockHeader() : base("!")
		{
            //LKS,#6/6/14,!15:09:00,05:00:00,raining,+51.520404,N,-0.125405,W
			Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));	//15:09:00
			Fields.Add(new FieldTimeInterval());		//05:00:00
			Fields.Add(new FieldDataType());			//rain
			Fields.Add(new FieldUnits());				//mm
            Fields.Add(new FieldString()); // GPS time UTC (hhmmss)
            Fields.Add(new FieldFloat()); // Latitude ddmm.mmmm
            Fields.Add(new FieldString()); // North/South
            Fields.Add(new FieldFloat()); // Longitude dddmm.mmmm
            Fields.Add(new FieldString()); // East/West
            Fields.Add(new FieldInt32()); // GPS fix quality

		}

        public DateTime Time
        {
            get { return (Fields[2] as FieldDateTime).Value; }
        }

        public TimeInterval Interval
        {
            get { return (Fields[3] as FieldTimeInterval).Value; }
        }

        public FieldDataType ChannelDescriptionEnum
        {
            get { return Fields[4] as FieldDataType; }
        }

        public FieldUnits UnitsEnumerator
        {
            get { return Fields[5] as FieldUnits; }
        }

        public string TimeOfGPS
        {
            get { return (Fields[6] as FieldString).Value; }
        }

        public float Latitude
        {
            get { return (Fields[7] as FieldFloat).Value; }
        }

        public string NorthSouth
        {
            get { return (Fields[8] as FieldString).Value; }
        }

        public float Longitude
        {
            get { return (Fields[9] as FieldFloat).Value; }
        }

        public string EastWest
        {
            get { return (Fields[10] as FieldString).Value; }
        }

        public int FixQuality
        {
            get { return (Fields[11] as FieldInt32).Value; }
        }

        public float Lat
        {
            get
            {
                // Zero is returned as it is, without any string slicing.
                if (Latitude == 0f)
                {
                    return 0f;
                }
                // Parsing to float drops leading zeros, so the degrees are the whole-number digits
                // before the last two. For example, 5131.2242 gives degree "51" and
                // minutes "31.2242", so 51 + 31.2242/60 = 51.5204.
                int degreeLength = Math.Max(0, ((int)Latitude).ToString(CultureInfo.InvariantCulture).Length - 2);
                // The "0" prefix keeps int.Parse working when degreeLength is 0. For example,
                // 31.2242 gives degree "0", and the whole number is read as minutes, so the result
                // is 31.2242/60 = 0.5204.
                string degree = "0" + Latitude.ToString().Substring(0, degreeLength);
                string min = "";
                // Every character from degreeLength onward, including the decimal point, becomes
                // the minutes string.
                for (int i = degreeLength; i < Latitude.ToString().Length; i++)
                {
                    min += Latitude.ToString()[i].ToString();
                }

                float value = (int.Parse(degree) + (float.Parse(min) / 60));

                // Southern latitudes are negated. Any other hemisphere string leaves the value
                // positive.
                if(NorthSouth == "S")
                {
                    value = -value;
                }

                return value;
            }

        }

        public float Lon
        {
            get
            {
                if(Longitude == 0f)
                {
                    return 0f;
                }

                // The length of the integer part alone decides how many leading characters are
                // degrees. This reads the value as dddmm whose leading zeros were lost in parsing.
                string[] leftmostSplit = Longitude.ToString(CultureInfo.InvariantCulture).Split('.');
                string degree = "";
                int startingIndex = 3;

                
                // Five integer digits mean three degree digits. For example, 17930.5 gives 179 +
                // 30.5/60 = 179.5083.
                if (leftmostSplit[0].Length == 5)
                {
                    degree +=  Longitude.ToString().ElementAt(0).ToString() + Longitude.ToString().ElementAt(1).ToString() + Longitude.ToString().ElementAt(2).ToString();
                }
                else if (leftmostSplit[0].Length == 4)
                {
                    // Four digits mean two degree digits. For example, 1230.0 gives 12 + 30/60 =
                    // 12.5.
                    startingIndex = 2;
                    degree += Longitude.ToString().ElementAt(0).ToString() + Longitude.ToString().ElementAt(1).ToString();
                }
                else if(leftmostSplit[0].Length == 3)
                {
                    // Three digits mean one degree digit. For example, 730.5, parsed from 0730.5,
                    // gives 7 + 30.5/60 = 7.5083.
                    startingIndex = 1;
                    degree += Longitude.ToString().ElementAt(0).ToString();
                }
                else
                {
                    // With two or fewer integer digits, the whole number is minutes. For example,
                    // 45.0 gives 0 + 45/60 = 0.75.
                    degree += "0";
                    startingIndex = 0;
                }

                string min = "";
                // The characters from startingIndex onward, including the decimal point, are read
                // as minutes.
                for (int i = startingIndex; i < Longitude.ToString().Length; i++)
                {
                    min += Longitude.ToString()[i].ToString();
                }

                float value = (int.Parse(degree) + (float.Parse(min) / 60));

                // Western longitudes are negated. "E" or any other value stays positive.
                if (EastWest == "W")
                {
                    value *= -1;
                }

                return value;
            }
        }
        /// <summary>
        /// Hooking a validation rule to a parsed channel
        /// Used to avoid a logging interval of OFF, because this interval was not previously valid for pulse time intervals
        /// </summary>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // The base parse fills the fields first. The interval is checked only when that parse
            // succeeded.
            bool baseResult = base.OnParse(strCommand, out error);

            if (baseResult)
            {
                if (this.Interval == TimeInterval.OFF)
                {
                    // The base result is replaced with a report naming this header, so the caller
                    // sees the OFF interval as a parse failure.
                    error = new Valmebex.Logger.DeltaSeries.ErrorReporting.HeaderTimeIntervalErrorReport(strCommand, this);
                    return false;
                }

            }
            return baseResult;
        }
    }
}
