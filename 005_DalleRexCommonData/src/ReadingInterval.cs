/*
 * Wraps a ReadingIntervalEnum whose numeric values are counts of seconds, as the constructors and
 * GetTimeSpan treat them, and converts between it, TimeSpan and text. Parse reads a number
 * followed by a unit word taken from the language resources and turns it into seconds; ToString
 * goes the other way through LoggingFunction's unit helpers. Implicit conversions let the class
 * and the enum stand in for each other. GetAvailableReadingIntervals returns a run of consecutive
 * enum members between two bounds.
 */
using System;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A global object to taking care of the reading intervals
	/// </summary>
	public class ReadingInterval
	{
		#region STATIC MEMBERS

			/// <summary>
			/// Supplies the localized unit words that Parse and CheckTwentyFourHourDataBaseString
			/// match against, read from the DalleRex.CommonData.Language resources in this
			/// assembly.
			/// </summary>
			private static ResourceManagerEx objCommonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());	

		#endregion STATIC MEMBERS


		#region PRIVATE VARIABLES

		private ReadingIntervalEnum m_eReadingInterval = ReadingIntervalEnum.riUnknown;

		#endregion PRIVATE VARIABLES


		#region CONSTRUCTOR

		/// <summary>
		/// default constructor
		/// </summary>
		public ReadingInterval() : this(ReadingIntervalEnum.riUnknown)
		{
		}

		/// <summary>
		/// given the enum
		/// </summary>
		/// <param name="eReadingInterval"></param>
		public ReadingInterval(ReadingIntervalEnum eReadingInterval) : this(System.TimeSpan.FromSeconds((int)eReadingInterval))
		{
		}





        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingInterval"/> class.
        /// </summary>
        /// <param name="tsInterval">The ts interval.</param>
        public ReadingInterval(TimeSpan tsInterval)
		{
            m_eReadingInterval = ReadingIntervalEnum.riUnknown;

            // Looks for a member whose value equals the whole number of seconds; fractions are
            // dropped, so 1.9 s is tested as 1. A span with no matching member stays riUnknown,
            // for example 90 s unless some member has the value 90.
            foreach (ReadingIntervalEnum val in Enum.GetValues(typeof(ReadingIntervalEnum)))
                if ((int)tsInterval.TotalSeconds == (int)val)
                {
                    m_eReadingInterval = val;
                    break;
                }
		}

		#endregion CONSTRUCTOR


		#region STATIC METHODS

		/// <summary>
		/// converts string to ReadingIntervalEnum
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ReadingIntervalEnum Parse(string value)
		{
			ReadingIntervalEnum eValue = ReadingIntervalEnum.riUnknown;
			// Trim and ToUpper make the match case-insensitive. A single Replace pass turns two
			// spaces into one but leaves longer runs with an extra space, so "15   MINUTES" still
			// splits into three words and is rejected.
			string strValue = value.Trim().ToUpper().Replace("  ", " ");

			// should only be two words
			string[] theWords = strValue.Split(' ');

			// A failure in int.Parse, or any other exception in this block, is swallowed and
			// leaves riUnknown, so the throw below reports the input.
			try
			{ 
				// Any input other than exactly two words leaves eValue at riUnknown.
				if (theWords.Length == 2)
				{ 
				// should be first a number
				int nValue = int.Parse(theWords[0]);

				// should then be a valid unit of time
                    if (nValue >= 0)
                    {
                        // Second
                        if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srSecond").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srSecondAbr").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srSecondPlural").ToUpper()) >= 0))
                        {
                            // Units are tested in the order seconds, minutes, hours, days, weeks,
                            // months, years. IndexOf means the second word only has to contain one
                            // of the localized forms, and the first unit that matches wins.
                            eValue = (ReadingIntervalEnum)nValue;
                        }

                        // Minute
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srMinute").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srMinuteAbr").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srMinutePlural").ToUpper()) >= 0))
                        {
                            // Every unit is converted to seconds: "15 minutes" gives 900, and "2
                            // weeks" gives 14 × 86400 = 1209600. Casting to the enum does not
                            // check that a member with that value exists.
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromMinutes(nValue).TotalSeconds;
                        }

                        // Hour
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srHour").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srHourPlural").ToUpper()) >= 0))
                        {
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromHours(nValue).TotalSeconds;
                        }

                        // Day
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srDay").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srDayPlural").ToUpper()) >= 0))
                        {
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromDays(nValue).TotalSeconds;
                        }

                        // Week
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srWeek").ToUpper()) >= 0) ||
                            (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srWeekPlural").ToUpper()) >= 0))
                        {
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromDays(nValue * 7).TotalSeconds;
                        }

                        //Month
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srMonth").ToUpper()) >= 0) ||
                              (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srMonthPlural").ToUpper()) >= 0))
                        {
                            // A month counts as 28 days, so "1 month" is 2419200 s.
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromDays(nValue * 28).TotalSeconds;
                        }

                        //Year
                        else if ((theWords[1].IndexOf(objCommonDataResourceManager.GetString("srYear").ToUpper()) >= 0) ||
                              (theWords[1].IndexOf(objCommonDataResourceManager.GetString("srYearPlural").ToUpper()) >= 0))
                        {
                            // A year counts as 365 days, so "1 year" is 31536000 s.
                            eValue = (ReadingIntervalEnum)(int)System.TimeSpan.FromDays(nValue * 365).TotalSeconds;
                        }
                    }
                }
			}

			catch
			{
			}

			// Unknown units, negative numbers and malformed text all end here with a
			// LoggedDataException that carries the original text.
			if (eValue == ReadingIntervalEnum.riUnknown)
				throw new LoggedDataException("Unknown reading interval (" + value + ")");
			return eValue;
		}

		#endregion STATIC METHODS


		#region PUBLIC VARIABLES

		public override string ToString()
		{
			// Returns the literal "Unknown", not a localized word, when the interval is riUnknown.
			string strResultString = "Unknown";

			if (m_eReadingInterval != ReadingIntervalEnum.riUnknown)
			{

                TimeSpan tsInterval = GetTimeSpan();

                strResultString = string.Format("{0} {1}", LoggingFunction.GetMostAppropriateTimeUnits(tsInterval), LoggingFunction.GetMostAppropriateTimeUnitsDesc(tsInterval));
			}

			return strResultString;
		}

	
		/// <summary>
		/// Will check for reading interval containing 24 hours , and will replace it with 1 day
		/// </summary>
		/// <param name="a_strDescription"></param>
		/// <returns></returns>
		public static string CheckTwentyFourHourDataBaseString(string a_strDescription)
		{
            // Replaces every occurrence of "24", a space and the localized hour word with "1", a
            // space and the localized day word; the match is case-sensitive.
            return a_strDescription.Replace(string.Format("{0} {1}","24", objCommonDataResourceManager.GetString("srHour")), string.Format("{0} {1}", "1", objCommonDataResourceManager.GetString("srDay")));
		}


		#endregion PUBLIC VARIABLES


		#region OVERRIDES

		/// <summary>
		/// will cast as an enum
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator ReadingIntervalEnum(ReadingInterval value)
		{
			// Lets a ReadingInterval be used wherever the enum is expected.
			return value.m_eReadingInterval;
		}

		/// <summary>
		/// will cast to a reading interval
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator ReadingInterval(ReadingIntervalEnum value)
		{
			// The reverse conversion goes through the enum constructor, so it applies the same
			// seconds round trip.
			return new ReadingInterval(value);
		}

		#endregion OVERRIDES


		#region STATIC METHODS

		public static ReadingIntervalEnum[] GetAvailableReadingIntervals()
		{
			// Passing riUnknown as the maximum means no upper limit.
			return GetAvailableReadingIntervals(ReadingIntervalEnum.riUnknown);
		}

		
		/// <summary>
		/// Given a max value this will return an array starting from 1sec going up to max
		/// </summary>
		/// <param name="eMaxInterval"></param>
		/// <returns></returns>
		public static ReadingIntervalEnum[] GetAvailableReadingIntervals(ReadingIntervalEnum eMaxInterval)
		{
			// The run starts at ri1sec.
			return GetAvailableReadingIntervals(ReadingIntervalEnum.ri1sec, eMaxInterval);
		}

	

		/// <summary>
		/// Given a min and max value this will return an array starting from min going up to max
		/// </summary>
		/// <param name="eMinInterval"></param>
		/// <param name="eMaxInterval"></param>
		/// <returns></returns>
		public static ReadingIntervalEnum[] GetAvailableReadingIntervals(ReadingIntervalEnum eMinInterval, ReadingIntervalEnum eMaxInterval)
		{
			// Enum.GetValues returns members ordered by their underlying value, so positions in
			// the array follow interval length.
			Array rgReadingIntervals = Enum.GetValues(typeof(ReadingIntervalEnum));
			
			if (eMaxInterval == ReadingIntervalEnum.riUnknown)
				eMaxInterval = (ReadingIntervalEnum)rgReadingIntervals.GetValue(rgReadingIntervals.Length-1);

			int nMinPosn = -1;
			int nMaxPosn = -1;
			// Records the index of each bound; both bounds must be members, and eMinInterval must
			// not come after eMaxInterval.
			for (int nIndex=0; nIndex<rgReadingIntervals.Length; nIndex++)
			{	
				if ((ReadingIntervalEnum)rgReadingIntervals.GetValue(nIndex) == eMinInterval)
					nMinPosn = nIndex;
				if ((ReadingIntervalEnum)rgReadingIntervals.GetValue(nIndex) == eMaxInterval)
					nMaxPosn = nIndex;
			}

			// For example, bounds at indices 2 and 5 give a four-element slice holding indices 2
			// to 5.
			ReadingIntervalEnum[] rgFilteredReadingInterval = new ReadingIntervalEnum[nMaxPosn-nMinPosn+1];

			Array.Copy(rgReadingIntervals, nMinPosn, rgFilteredReadingInterval, 0, rgFilteredReadingInterval.Length);
			return rgFilteredReadingInterval;
		}







		#endregion STATIC METHODS
		public TimeSpan GetTimeSpan()
		{
			// The enum value is read as a number of seconds.
			return TimeSpan.FromSeconds((int)m_eReadingInterval);
		}
	}
}
