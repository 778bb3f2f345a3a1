/*
 * Converts a ReadingsTypeEnum to and from text, either in fixed English or in words from the
 * DalleRex.CommonData.Language resources. Parse matches prefixes in a fixed order and throws
 * LoggedDataException for text it cannot place. ToString(bool) chooses between the English and the
 * localized labels. Instances compare by their enum value and convert implicitly to and from the
 * enum.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Reflection;
using Valmebex.Utilities;
 
namespace DalleRex.CommonData
{
	/// <summary>
	/// Wraps a ReadingsTypeEnum value and converts it to and from text.
	/// </summary>
	public class ReadingsType : IComparable
	{
        /// <summary>
        /// Holds the localized labels used by both ToString(bool) and Parse.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());	
		#region PRIVATE VARIABLES

		private ReadingsTypeEnum m_eReadingsType = ReadingsTypeEnum.Unknown;

		#endregion PRIVATE VARIABLES


		#region CONSTRUCTOR

		/// <summary>
		/// given the value
		/// </summary>
		public ReadingsType(ReadingsTypeEnum value)
		{
			m_eReadingsType = value;
		}

		public ReadingsType() : this(ReadingsTypeEnum.Unknown)
		{
		}

		#endregion CONSTRUCTOR


		#region PUBLIC PROPERTIES

	    public ReadingsTypeEnum ReadingsTypeEnum
	    {
	        get { return m_eReadingsType; }
	        set { m_eReadingsType = value; }
	    }

	    #endregion PUBLIC PROPERTIES

		#region PUBLIC METHODS

		#pragma warning disable 1591
		public override string ToString()
		{
			// The default text is the localized label.
			return ToString(false);
		}
		#pragma warning restore 1591

		#endregion PUBLIC METHODS



		#region IComparable Members

		#pragma warning disable 1591
		public int CompareTo(object objValue)
		{
			// Accepts another ReadingsType or a boxed ReadingsTypeEnum and orders them by the
			// enum's numeric value; null or any other type throws ArgumentException.
			if (objValue is ReadingsType) 
			{
				ReadingsType rt = (ReadingsType)objValue;
				return m_eReadingsType.CompareTo(rt.m_eReadingsType);
			}
			else if (objValue is ReadingsTypeEnum)
			{
				ReadingsTypeEnum rte = (ReadingsTypeEnum)objValue;
				return m_eReadingsType.CompareTo(rte);
			}
			else
				throw new ArgumentException("object is not a ReadingsType");
		}
		#pragma warning restore 1591

		#endregion IComparable Interface

		#region StaticMethods
		/// <summary>
		/// converts the object to a string
		/// </summary>
		/// <param name="bEnglishValue"></param>
		/// <returns></returns>
		public string ToString(bool bEnglishValue)
		{
			string value;
			// The thread's culture is captured here and restored in finally, so it is the same
			// after the call as before, even if a lookup throws.
			CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;

			try
			{
				switch (m_eReadingsType)
				{
					case ReadingsTypeEnum.Average:
						// With bEnglishValue true, fixed English labels are returned; otherwise
						// the resource text is used, where Min and Max take the abbreviated
						// resource strings.
						value = (bEnglishValue) ? "Average" : resourceManager.GetString("srAverage");
						break;

					case ReadingsTypeEnum.Min:
						value = (bEnglishValue) ? "Min" : resourceManager.GetString("srMinimumAbr");
						break;

					case ReadingsTypeEnum.Max:
						value = (bEnglishValue) ? "Max" : resourceManager.GetString("srMaximumAbr");
						break;


					case ReadingsTypeEnum.PeriodTotal:
						value = (bEnglishValue) ? "Period Total" : resourceManager.GetString("srPeriodTotal");
						break;

					case ReadingsTypeEnum.CumulativeTotal:
						value =   (bEnglishValue) ? "Cumulative Total" : resourceManager.GetString("srCumulativeTotal");
						break;

					case ReadingsTypeEnum.Comparison:
						value = (bEnglishValue) ? "Comparison" : resourceManager.GetString("srComparison");
						break;


						
					// Unknown, and any value not listed above, ends up here.
					default:
						value = (bEnglishValue) ? "Unknown" : resourceManager.GetString("srUnknown");
						break;
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
			return value;
		}

		/// <summary>
		/// converts a string to a ReadingsTypeEnum
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ReadingsTypeEnum Parse(string value)
		{
			ReadingsTypeEnum eReadingsType = ReadingsTypeEnum.Unknown;

			// The input is upper-cased but not trimmed, so leading spaces make every prefix test
			// fail.
			string szValue = value.ToUpper();

			// The tests run in this order and the first matching prefix decides. English prefixes
			// are accepted alongside the localized ones, and for the two totals only the first
			// three letters of the localized word are compared. For example, "Minimum" hits MIN,
			// "Period Total" gives PeriodTotal, and both "Total" and "Cumulative Total" give
			// CumulativeTotal.
			if (szValue.StartsWith("AV") || szValue.StartsWith(resourceManager.GetString("srAverage").ToUpper()) || szValue.StartsWith(resourceManager.GetString("srAverageAbr").ToUpper()))
				eReadingsType = ReadingsTypeEnum.Average;

			else if (szValue.StartsWith("MIN") || szValue.StartsWith(resourceManager.GetString("srMinimum").ToUpper()) || szValue.StartsWith(resourceManager.GetString("srMinimumAbr").ToUpper()))
				eReadingsType = ReadingsTypeEnum.Min;

			else if (szValue.StartsWith("MAX") || szValue.StartsWith(resourceManager.GetString("srMaximum").ToUpper()) || szValue.StartsWith(resourceManager.GetString("srMaximumAbr").ToUpper()))
				eReadingsType = ReadingsTypeEnum.Max;
            else if (szValue.StartsWith("PER") || szValue.StartsWith(resourceManager.GetString("srPeriodTotal").Substring(0, 3).ToUpper()))
				eReadingsType = ReadingsTypeEnum.PeriodTotal;
			else if (szValue.StartsWith("TOT") || szValue.StartsWith("CUM") || szValue.StartsWith(resourceManager.GetString("srTotal").Substring(0,3).ToUpper()) || szValue.StartsWith(resourceManager.GetString("srCumulativeTotal").Substring(0,3).ToUpper()))
				eReadingsType = ReadingsTypeEnum.CumulativeTotal;
			else if (szValue.StartsWith("COMP") || szValue.StartsWith(resourceManager.GetString("srComparison").ToUpper()))
				eReadingsType = ReadingsTypeEnum.Comparison;
			else
				throw new LoggedDataException(string.Format("{0} ({1})", resourceManager.GetString("srUnknownDataReadingsType"), value));

			return eReadingsType;
		}

		#region OVERRIDES

		/// <summary>
		/// will cast to an enum
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator ReadingsTypeEnum(ReadingsType value)
		{
			// Lets a ReadingsType be used wherever the enum is expected.
			return value.m_eReadingsType;
		}

		/// <summary>
		/// will cast to a readings type
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator ReadingsType(ReadingsTypeEnum value)
		{
			// Wraps the enum value in a new instance each time the conversion runs.
			return new ReadingsType(value);
		}
		#pragma warning restore 1591
		#endregion OVERRIDES
		#endregion StaticMethods
	}
}
