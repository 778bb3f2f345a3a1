using System ;
using System.Xml ;
using System.Collections ;
using Valmebex.Utilities;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace DalleRex.CommonData
{	
	/// <summary>
	/// Class holding a logging function data
	/// </summary>
	public class LoggingFunction : System.IComparable 
	{
		#region INTERNAL DATA

		/// <summary>
		/// Set of units (and their relative multipliers to 1 second) that can be associated with the intervals between
		/// readings defined for a LoggingFunction.
		/// </summary>
		public static DataIntervalUnitType [] DataIntervalUnitTypes = new DataIntervalUnitType []
			{
				new DataIntervalUnitType("srYear",		   365d * 24d * 3600d)
				, new DataIntervalUnitType("srMonth",		28d * 24d * 3600d)
				, new DataIntervalUnitType("srWeek",		 7d * 24d * 3600d)
				, new DataIntervalUnitType("srDay",			     24d * 3600d)
				, new DataIntervalUnitType("srHour",			        3600d)
				, new DataIntervalUnitType("srMinute",		              60d)
				, new DataIntervalUnitType("srSecond",		               1d)
				, new DataIntervalUnitType("srMilliSecond",		     0.001d)
			} ;

		/// <summary>
		/// Container class for storing units that can be associated with intervals of a LoggingFunction
		/// </summary>
		public class DataIntervalUnitType
		{
			public readonly string ResourceID			= "" ;
			public readonly double Multiplier			= 0 ;

			/// <summary>
			/// Constructor for container class for storing units that can be associated with intervals of a LoggingFunction
			/// </summary>
			public DataIntervalUnitType(string strResourceID, double dMultiplier)
			{
				this.ResourceID = strResourceID ;
				this.Multiplier = dMultiplier ;
			}
		}

		// The resource manager containing details of the assembly resource files.
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());

		// Value to signify no valid value is available
		public static double NO_VALUE				= -9999.99d ;

		// Is the channel a rain gauge to be ignored for flow values
		private bool m_IsRainGauge					= false ;

		// Store of historically logged data
		private LoggedDataBlockList m_arLoggedDataBlock	= new LoggedDataBlockList() ;

		// Position used when trying to retrieve data
		private System.DateTime m_dtLoggedDataRetrievalReadingPosition		= new System.DateTime(0) ;

		// Data units for the data being retrieved only
		// Used so that data is always returned to the 
		// requester in a consistent manner
		private DataUnitsType m_objRetrievalDataUnits = new DataUnitsType() ;

		// Internal flags stored with above data position
		private int m_iLoggedDataRetrievalIndex				= -1 ;
		private int m_iDataReadingRetrievalIndex			= -1 ;
		private bool m_bSnapToNearestRetrivalDataReading	= true ;

		// Flag signifying that currently stored statistical data is dirty and needs refreshing
		private bool m_bRecalculateStatistics				= true ;
		private double m_dRangeMin							= NO_VALUE ;
		private double m_dRangeMax							= NO_VALUE ;
		private double m_dRangeAverage						= NO_VALUE ;
		private double m_dRangeTotal						= NO_VALUE ;
		
		// The site
		private string m_SiteName							= "" ;
		        
		// Logging function attributes
		private string m_Name								= "" ;

		// The Type + Reading type & Interval/units of input
		private LoggingFunctionType m_Type					= null ;
		private ReadingsType m_ReadingsType					= null ;
		private System.TimeSpan m_DataInterval				= new TimeSpan(0, 0, 15, 0, 0) ; // Assume standard 15min intervals unless otherwise instructed
		private Valmebex.Utilities.GenericDictionary m_CustomValues = null  ;

		// Is this data derived from data from another function
		private bool m_IsDerived							= false ;
		// What data was this derived from ? (or null if original data)
		private object m_DerivedDataOrigin					= null ;
		private bool m_IgnoreIntervalsForReadingsRetrieval	= false ;
		private DataUnitsType m_DataUnits					= null ;

		// Stored data labels
		private System.Collections.ArrayList m_arDataLabels	= new System.Collections.ArrayList() ;

		// File date time, not to be confused with the logged data date time
		private System.DateTime m_FileTime					= DateTime.MinValue ;

		// Event data block this function was derived from (if any)
		private EventDataBlock m_DerivedEventDataBlock		= null ;

		// Date range of updates
		private DateRange m_UpdateDates ;

		/// <summary>
		/// Is the channel a rain gauge to be ignored for flow values
		/// </summary>
		public bool IsRainGauge
		{
			get
			{
				return m_IsRainGauge;
			}
			set
			{
				m_IsRainGauge = value;
			}
		}

		/// <summary>
		/// The data labels stored with this logging function
		/// </summary>
		public System.Collections.ArrayList DataLabels
		{
			get
			{
				return m_arDataLabels;
			}
			set
			{
				m_arDataLabels = value;
			}
		}
		
		/// <summary>
		/// The site related to this logging function
		/// </summary>
		public string SiteName
		{
			get
			{
				return m_SiteName;
			}
			set
			{
				m_SiteName = value;
			}
		}

		/// <summary>
		/// The simple name related to this logging function
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		/// <summary>
		/// The type and reading type related to this logging function
		/// </summary>
		public LoggingFunctionType Type
		{
			get
			{
				if (m_Type == null)
					m_Type = new LoggingFunctionType() ;
				return m_Type;
			}
			set
			{
				m_Type = value;
			}
		}

		/// <summary>
		/// The type and reading type related to this logging function
		/// </summary>
		public ReadingsType ReadingsType
		{
			get
			{
				if (m_ReadingsType == null)
					m_ReadingsType = new ReadingsType() ;
				return m_ReadingsType;
			}
			set
			{
				m_ReadingsType = value;
			}
		}

		/// <summary>
		/// The units in which data is logged
		/// </summary>
		public DataUnitsType DataUnits
		{
			get
			{
				if (m_DataUnits == null)
					m_DataUnits = new DataUnitsType() ;
				return m_DataUnits;
			}
			set
			{
				m_DataUnits = value;
			}
		}

		/// <summary>
		/// The interval in seconds/minutes/etc. between data
		/// </summary>
		public TimeSpan DataInterval 
		{ 
			get 
			{ 
				return m_DataInterval ; 
			} 
			set 
			{ 
				m_DataInterval = value ; 
			} 
		}

		/// <summary>
		/// Returns the most appropriate time units for the interval between logged data
		/// </summary>
		public double MostAppropriateDataIntervalUnits
		{
			get
			{
				return GetMostAppropriateTimeUnits(this.DataInterval) ;
			}
		}

		/// <summary>
		/// Returns the most appropriate time units for the interval between logged data as a string
		/// </summary>
		public string MostAppropriateDataIntervalUnitsDesc
		{
			get
			{
				return GetMostAppropriateTimeUnitsDesc(this.DataInterval) ;
			}
		}

		/// <summary>
		/// All Logged Data starts at this date and time
		/// </summary>
		public DateTime DataStart
		{ 
			get
			{ 
				if (m_arLoggedDataBlock.Count > 0)
					return m_arLoggedDataBlock[0].DataStart ;
				else
					return new DateTime(0) ;
			} 
		} 

		/// <summary>
		/// This file was generated at this date and time
		/// </summary>
		public DateTime FileDate
		{ 
			get
			{ 
				return m_FileTime ;
			} 
			set
			{
				m_FileTime = value ;
			}
		} 

		/// <summary>
		/// All Logged Data finishes at this date and time
		/// </summary>
		public DateTime DataFinish
		{ 
			get
			{ 
				if (m_arLoggedDataBlock.Count > 0)
					return m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish ;
				else
					return new DateTime(0) ;
			} 
		} 
				
		// The number of data readings for this logging function
		public int NumPoints
		{
			get
			{
				int iCounter = 0 ;
				foreach (LoggedDataBlock OneBlock in m_arLoggedDataBlock)
					iCounter += OneBlock.DataReadings.Count ;
				return iCounter ;
			}
		}

		// Is this logging function derived from other function(s) data
		public bool IsDerived
		{
			get
			{
				return m_IsDerived ;
			}
			set
			{
				m_IsDerived = value ;
			}
		}

		// What is this logging function derived from ?
		public object DerivedDataOrigin
		{
			get
			{
				return m_DerivedDataOrigin ;
			}
			set
			{
				m_DerivedDataOrigin = value ;
			}
		}

		public EventDataBlock DerivedEventDataBlock
		{
			get
			{
				return m_DerivedEventDataBlock ;
			}
		}

		/// <summary>
		/// Set to true to make calls to GetNextReading() and GetFirstReading() ignore the time 
		/// stamps and retrieve data based upon the index into the arrays specified inside this function
		/// Useful if data timings at one site are different from those at others.
		/// Used primarily in Quick Comparisons report
		/// </summary>
		public bool IgnoreIntervalsForReadingsRetrieval
		{
			get
			{
				return m_IgnoreIntervalsForReadingsRetrieval ;
			}
			set
			{
				m_IgnoreIntervalsForReadingsRetrieval = value ;
			}
		}

		// Get the complete description of the function
		public string FullDescription
		{
			get
			{
				return string.Format("{0}{1} {2}{3} {4}", this.IsDerived ? resourceManager.GetString("srDerived")+ " " : "", this.MostAppropriateDataIntervalUnits.ToString(), this.MostAppropriateDataIntervalUnitsDesc, (ReadingsTypeEnum)this.ReadingsType != ReadingsTypeEnum.Unknown ? String.Format(" {0}", this.ReadingsType.ToString()) : "", this.Name) ;
			}
		}

		// Get a short description of the function
		public string ShortDescription
		{
			get
			{
				if (this.IsDerived)
				{
					return resourceManager.GetString("srDerived") + " " ;
				}
				else if ((ReadingsTypeEnum)this.ReadingsType != ReadingsTypeEnum.Unknown)
				{
					return string.Format("{0} ({1})", this.Name, this.ReadingsType.ToString()) ;
				}
				return this.Name ;
			}
		}

		// The minimum reading in the data range
		public double RangeMin
		{
			get
			{
				// Sort out statistical data now
				UpdateStatistics() ;
				return m_dRangeMin ;
			}
		}

		// The maximum reading in the data range
		public double RangeMax
		{
			get
			{
				// Sort out statistical data now
				UpdateStatistics() ;
				return m_dRangeMax ;
			}
		}

		// The average reading in the data range
		public double RangeAverage
		{
			get
			{
				// Sort out statistical data now
				UpdateStatistics() ;
				return m_dRangeAverage ;
			}
		}

		// The total of readings in the data range
		public double RangeTotal
		{
			get
			{
				// Sort out statistical data now
				UpdateStatistics() ;
				return m_dRangeTotal ;
			}
		}

		// Number of blocks of logged data stored inside this object
		public int LoggedDataBlockCount
		{
			get
			{
				return m_arLoggedDataBlock.Count ;
			}
		}

		/// <summary>
		/// Dictionary containing key/value pairs specific to 
		/// this particular logging function
		/// </summary>
		public Valmebex.Utilities.GenericDictionary CustomValues
		{
			get
			{
				if (this.m_CustomValues == null) m_CustomValues = new GenericDictionary() ;
				return m_CustomValues;
			}
		}

		public static double GetMostAppropriateTimeUnits(System.TimeSpan tsValue)
		{
			// Scales the interval to the unit named by GetMostAppropriateTimeUnitsDesc by matching
			// its text against the singular and plural resource strings. Example: 7200 s matches
			// hours and gives 2.
			double retVal = tsValue.TotalSeconds ;
			string strUnit = GetMostAppropriateTimeUnitsDesc(tsValue).ToUpper() ;
			foreach (DataIntervalUnitType o in LoggingFunction.DataIntervalUnitTypes)
			{
				// Look for singular or Plural values
				if (strUnit == resourceManager.GetString(o.ResourceID).ToUpper() || strUnit == resourceManager.GetString(o.ResourceID + PLURAL_STRING_RESOURCE_SUFFIX).ToUpper())
				{
					retVal /= o.Multiplier ;
					break ;
				}
			}
			return retVal ;
		}

		public static string GetMostAppropriateTimeUnitsDesc(System.TimeSpan a_tsValue)
		{
			return GetMostAppropriateTimeUnitsDesc(a_tsValue, false) ;
		}

		public static string GetMostAppropriateTimeUnitsDesc(System.TimeSpan a_tsValue, bool a_blnAbbreviated)
		{
			string strRetVal = "srSecond" ;
			double dIntervalValue = a_tsValue.TotalSeconds ;
			// If less than a second, set to the most minor format of msec
			if (a_tsValue.TotalSeconds < 1)
			{
				strRetVal = "srMilliSecond" ;
				dIntervalValue *= 1000 ;
			}
			else
			{
				foreach (DataIntervalUnitType o in LoggingFunction.DataIntervalUnitTypes)
				{
					// Units are tried from largest to smallest, and the first one that divides the
					// interval exactly is used. Example: 5400 s is not a whole number of hours, so
					// it is shown as 90 minutes.
					if (a_tsValue.TotalSeconds % o.Multiplier == 0)
					{
						strRetVal = o.ResourceID ;
						dIntervalValue /= o.Multiplier ;
						break ;
					}
				}
			}
			// Only seconds and minutes possess abbreviated forms
			if (a_blnAbbreviated)
			{
				if (strRetVal == "srSecond" || strRetVal == "srMinute")
					strRetVal = strRetVal + "Abr" ;
			}
			else  // convert to plural if this is not an abbreviated value, and the value is not 1
			{
				// Singular only when the value rounds to 1 at four decimal places; zero and
				// fractions are plural.
				if (!IsZeroValue(dIntervalValue - 1))
					strRetVal = strRetVal + PLURAL_STRING_RESOURCE_SUFFIX ;
			}
			return resourceManager.GetString(strRetVal) ;
		}

		public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum eLoggingFunction)
		{
			DataUnitsEnum eResult = DataUnitsEnum.Unknown ;
			switch(eLoggingFunction)
			{
				case LoggingFunctionEnum.Flow :				eResult = DataUnitsEnum.LitresPerSecond ;	break ;
				case LoggingFunctionEnum.Pressure :					eResult = DataUnitsEnum.Bar ;				break ;
				case LoggingFunctionEnum.Depth :						eResult = DataUnitsEnum.Metres ;				break ;
				case LoggingFunctionEnum.Volume :					eResult = DataUnitsEnum.CubicMetres ;		break ;
				case LoggingFunctionEnum.Chlorine :					eResult = DataUnitsEnum.MilliGramsPerLitre ;	break ;
				case LoggingFunctionEnum.Colour :					eResult = DataUnitsEnum.Hazen ;				break ;
				case LoggingFunctionEnum.Turbidity :					eResult = DataUnitsEnum.NTU ;				break ;
				case LoggingFunctionEnum.Temperature :				eResult = DataUnitsEnum.DegreesCentigrade ;	break ;
				case LoggingFunctionEnum.Rainfall :					eResult = DataUnitsEnum.MilliMetresPerHour ;	break ;
				case LoggingFunctionEnum.REDOX :					eResult = DataUnitsEnum.Volts ;				break ;
				case LoggingFunctionEnum.pH :						eResult = DataUnitsEnum.Unitless ;			break ;
				case LoggingFunctionEnum.DissolvedOxygen :			eResult = DataUnitsEnum.MilliGramsPerLitre ;	break ;
				case LoggingFunctionEnum.Conductivity :				eResult = DataUnitsEnum.MicroSiemens ;		break ;
				case LoggingFunctionEnum.Height :					eResult = DataUnitsEnum.Metres ;				break ;
			}
			return eResult ;
		}
		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Default constructor
		/// </summary>
		public LoggingFunction()
		{
			this.ERROR_MESSAGE_FORMAT = resourceManager.GetString("srNoLoggedDataFound") ;
		}

		/// <summary>
		/// Constructor setting up the main attributes of the logging function
		/// </summary>
		public LoggingFunction(string name, string siteName, LoggingFunctionEnum loggingType, ReadingsTypeEnum readingsType, DataUnitsEnum dataUnitsType, System.TimeSpan dataInterval) : this()
		{
			Name = name ;
			SiteName = siteName ;
			this.Type.LoggingFunctionEnum = loggingType ;
			this.ReadingsType.ReadingsTypeEnum = readingsType ;
			DataInterval = dataInterval ;
			this.DataUnits.DataUnitsEnum = dataUnitsType ;
		}
		
		//Must have this function to implement the IComparable interface
        public int CompareTo(Object obj)
        {
            LoggingFunction temp = obj as LoggingFunction;
            // Orders by data start; obj must be a LoggingFunction, since a null or other type
            // makes temp null and throws.
            return DataStart.CompareTo(temp.DataStart);
        }

		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Update statistical values that have so far been ignored because m_bRecalculateStatistics == true
		/// </summary>
		private void UpdateStatistics()
		{
			// Check for recalculation
			if (m_bRecalculateStatistics)
			{
				double dReading ;
				DateTime dtReading ;
				int iValidCount = 0 ;
				// Min and max are reset to NO_VALUE, which the checks below treat as unset.
				m_dRangeMin = NO_VALUE ;
				m_dRangeMax = NO_VALUE ;
				this.m_dRangeTotal = 0 ;
				// Snapping is forced on for the scan. Readings equal to NO_VALUE, as judged by
				// IsNoValueReading, are left out of min, max, total and count.
				if (this.GetFirstReading(out dReading, out dtReading, true))
				{
					do
					{
						// Skip invalid values
						if (!(LoggingFunction.IsNoValueReading(dReading)))
						{
							// Statistical values set/modified as appropriate
							if ((dReading < m_dRangeMin) || LoggingFunction.IsNoValueReading(m_dRangeMin))
								m_dRangeMin = dReading ;
							if ((dReading > m_dRangeMax) || LoggingFunction.IsNoValueReading(m_dRangeMax))
								m_dRangeMax = dReading ;
							this.m_dRangeTotal += dReading ;
							iValidCount ++ ;
						}
					} while (GetNextReading(out dReading, out dtReading)) ;
				}

				// When no valid reading exists the average and total are NO_VALUE, not zero.
				if (iValidCount == 0)
				{
					m_dRangeAverage = LoggingFunction.NO_VALUE ;
					m_dRangeTotal = LoggingFunction.NO_VALUE ;
				}
				else
					m_dRangeAverage = m_dRangeTotal / iValidCount ;
				// The scan moves the shared retrieval position, so reading a statistic in the
				// middle of a caller's GetNextReading loop breaks that loop.
				m_bRecalculateStatistics = false ;
			}
		}

		/// <summary>
		/// Check to see if this data is in phase
		/// </summary>
		/// <param name="dtNewDataStart"></param>
		/// <returns></returns>
		public bool CheckNewDataPhasing(DateTime dtNewDataStart)
		{
			System.TimeSpan ts = this.DataStart - dtNewDataStart ;
			// Data is in phase when the offset from the current start is a whole number of
			// intervals, truncated to whole seconds when the interval is at least one second. Example: start 08:00, 15 min interval, new
			// start 09:30 gives 5400 % 900 = 0, in phase. An empty function accepts any start.
			return (m_arLoggedDataBlock.Count == 0 || (DataInterval.TotalSeconds < 1 ? ts.Ticks % DataInterval.Ticks == 0 : (Int64)(ts.TotalSeconds) % (Int64)(DataInterval.TotalSeconds) == 0)) ;
		}

		/// <summary>
		/// Internal method for getting next reading - jointly invoked by GetFirstReading() and GetNextReading()
		/// </summary>
		/// <param name="dReading">Override value</param>
		/// <param name="dtReading">Override date-time</param>
		/// <returns>valid value</returns>
		private bool GetNextDataReading(ref double dReading, ref System.DateTime dtReading, out bool bFilled)
		{
			bFilled = false ;
			// Are there any readings left to return ?
			bool bResult =  m_iDataReadingRetrievalIndex >= 0 ;
			
			// Get reading and timestamp from internal store using rentrieval position, and indices into arrays
			if (bResult)
			{
				LoggedDataBlock objLoggedDataBlock = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex] ;
				dReading   = objLoggedDataBlock[m_iDataReadingRetrievalIndex] ;
				// An empty filled array means no reading in the block was filled.
				bFilled = (objLoggedDataBlock.m_bFilled.Length > 0 && objLoggedDataBlock.m_bFilled[m_iDataReadingRetrievalIndex]) ;
				// The reading time is the block start plus whole intervals. Example: index 3 at 15
				// min gives start + 45 min.
				dtReading  = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataStart.AddSeconds(m_iDataReadingRetrievalIndex * this.DataInterval.TotalSeconds) ;

				// Increment retrieval pointer, storing where we currently are for the next call
				m_iDataReadingRetrievalIndex ++ ;
				// Go to next block ?
				if (m_iDataReadingRetrievalIndex >= m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataReadings.Count)
				{
					// Clear block id now finished with notifying no more data
					m_iLoggedDataRetrievalIndex = -1 ;
					m_iDataReadingRetrievalIndex = -1 ;
				}
			}
			return bResult ;
		}

		/// <summary>
		/// Internal method for getting next reading - jointly invoked by GetFirstReading() and GetNextReading()
		/// </summary>
		/// <param name="dReading">Override value</param>
		/// <param name="dtReading">Override date-time</param>
		/// <returns>valid value</returns>
		private bool GetNextDataReading(ref double dReading, ref System.DateTime dtReading)
		{
			bool bFilled ;
			return GetNextDataReading(ref dReading, ref dtReading, out bFilled) ;
		}

		/// <summary>
		/// Internal method for locating a value inside the XML document
		/// </summary>
		private string GetXMLAttributeValue(System.Xml.XmlNode objXMLNode, string strItem, string strError)
		{
			try
			{
				// Copy value from XML item ?
				if (objXMLNode.Attributes[strItem] != null)
					return objXMLNode.Attributes[strItem].Value ;
			}
			catch (System.NullReferenceException)
			{
				// Path not found : throw up default error description
				throw new LoggedDataException(strError) ;
			}
			return strError; // return back a default value if no attribute found
		}
		
		/// <summary>
		/// Check to see if logging functions are the same
		/// </summary>
		/// <param name="objLoggingFunction"></param>
		/// <returns></returns>
		public bool DoesLoggingFunctionEquate(LoggingFunction objLoggingFunction)
		{
			return ((LoggingFunctionEnum)this.Type == (LoggingFunctionEnum)objLoggingFunction.Type && (ReadingsTypeEnum)this.ReadingsType == (ReadingsTypeEnum)objLoggingFunction.ReadingsType) ;
		}

		/// <summary>
		/// Creates a string representation of this object based on the object's name
		/// </summary>
		/// <returns>The string representation of this object.</returns>
		public override string ToString()
		{
			return this.GetType().Name + " {" + SiteName + " - " + FullDescription + " " + DataStart.ToString() + "-" + DataFinish.ToString() + "}" ;
		}

		/// <summary>
		/// Set date range of updates
		/// </summary>
		/// <param name="dateRange"></param>
		public void SetUpdateDates( DateRange dateRange )
		{
			this.m_UpdateDates = dateRange ;
		}

		/// <summary>
		/// Retrieval of update dates 
		/// </summary>
		/// <returns></returns>
		public DateRange GetUpdateDates()
		{
			// With no range set, the full span of stored data is given instead.
			return (this.m_UpdateDates != null ? this.m_UpdateDates : new DateRange(this.DataStart, this.DataFinish)) ;
		}

		/// <summary>
		/// Clear all stored logged data - do this every time you want to re-use this logging function for storing a different data set
		/// </summary>
		public void ClearDataBlocks() 
		{
			m_arLoggedDataBlock.Clear();
		}

		/// <summary>
		/// Get Logged Data List in chronological order
		/// </summary>
		/// <returns></returns>
		public System.Collections.ArrayList GetDataBlocks() 
		{
			// A new list, so changes to it leave the stored blocks in place, though the blocks
			// themselves are shared.
			return new System.Collections.ArrayList(m_arLoggedDataBlock) ;
		}

		/// <summary>
		/// Add a block of logged data
		/// </summary>
		/// <param name="loggedDataBlock"></param>
		public void AddDataBlock(LoggedDataBlock loggedDataBlock)
		{
			m_arLoggedDataBlock.Add(loggedDataBlock);
		}
		/// <summary>
		/// Does this logging function contain at least one block that has filled values.
		/// </summary>
		/// <returns></returns>
		public bool HasFilledValues()
		{
			foreach(LoggedDataBlock objLoggedDataBlock in m_arLoggedDataBlock)
			{
				if (objLoggedDataBlock.m_bFilled.Length > 0)
					return true ;
			}
			return false ;
		}

		/// <summary>
		/// Checks in detail comparing this LoggingFunction with the other, item by item.
		/// </summary>
		/// <param name="loggingFunction"></param>
		/// <returns></returns>
		public bool IsEqualTo(LoggingFunction loggingFunction)
		{
			if (loggingFunction == null ||
				loggingFunction.Name != this.Name ||
				loggingFunction.GetDataBlocks().Count != this.GetDataBlocks().Count ||
					loggingFunction.SiteName != this.SiteName)
				return false ;
			int ixBlock = 0 ;
			foreach (LoggedDataBlock loggedDataBlock in this.GetDataBlocks())
			{
				if (!loggedDataBlock.IsEqualTo((LoggedDataBlock)loggingFunction.GetDataBlocks()[ixBlock]))
				{
					return false ; 
				}
				ixBlock++ ;
			}
			return true ;
		}

		/// <summary>
		/// Create a derived logging function holding the running total of this function's average readings
		/// </summary>
		/// <param name="tsInterval"></param>
		/// <param name="eDataUnits"></param>
		/// <returns>The derived logging function, or null if there is nothing to derive</returns>
		public LoggingFunction CreateDerivedCumulativeTotalLoggingFunction(System.TimeSpan tsInterval, DataUnitsEnum eDataUnits)
		{
			LoggingFunction objResult = null ;
			if ((ReadingsTypeEnum)this.ReadingsType == ReadingsTypeEnum.Average)
			{
				double dReading ;
				DateTime dtStart ;
				ArrayList arTotals = new ArrayList() ;
				double dTotal = 0 ;
				// With no readings, null is returned; readings types other than Average also give
				// null.
				if (GetFirstReading(out dReading, out dtStart))
				{
					objResult = new LoggingFunction() ;
					objResult.DataInterval = tsInterval ;
					objResult.DataUnits = (DataUnitsType) eDataUnits ;
					objResult.IsDerived = true ;
					objResult.DerivedDataOrigin = this ;
					objResult.Name = this.Name ;
					objResult.ReadingsType = (ReadingsType) ReadingsTypeEnum.CumulativeTotal ;
					objResult.SiteName = this.SiteName ;
					objResult.Type = this.Type ;
					DateTime dtReading ;
					do
					{
						// Accumulate the reading scaled by the number of readings per hour and hours per day
						if (!LoggingFunction.IsNoValueReading(dReading))
							dTotal += dReading / 24d / (3600d / this.DataInterval.TotalSeconds) ;
						arTotals.Add(dTotal) ;
					} while (GetNextReading(out dReading, out dtReading)) ;
					// The totals keep the start time of the source data but are laid out using
					// tsInterval, so the timestamps only match when tsInterval equals this
					// function's interval.
					objResult.AddLoggedDataBlock(dtStart, arTotals, (DataUnitsEnum) objResult.DataUnits, new bool[]{}) ;
				}
			}
			return objResult ;
		}

		/// <summary>
		/// Create a copy of this logging function with its own list of logged data blocks
		/// </summary>
		/// <returns></returns>
		public LoggingFunction Clone()
		{
			// The shallow copy shares the blocks, labels, type objects and custom values with the
			// original; only the block list is new, so blocks added to one do not appear in the
			// other.
			LoggingFunction objClone = this.MemberwiseClone() as LoggingFunction ;
			objClone.m_arLoggedDataBlock = new LoggedDataBlockList() ;
			objClone.m_arLoggedDataBlock.AddRange(m_arLoggedDataBlock) ;
			return objClone ;
		}

		// Returns true if the internal data is cumulative
		public bool IsCumulative()
		{
			return this.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.CumulativeTotal ;
		}
		
		// Returns true if the internal data is flow
		public bool IsFlow()
		{
			return this.Type.LoggingFunctionEnum == LoggingFunctionEnum.Flow ;
		}
		
		/// <summary>
		/// Creates a new derived LoggingFunction for storing event data 
		/// Consider direct use to be obsolete
		/// </summary>
		/// <param name="objSourceEventData"></param>
		/// <param name="a_strSiteName"></param>
		/// <param name="a_strChannel"></param>
		/// <param name="a_tsInterval"></param>
		/// <param name="a_enEventDataBlockType"></param>
		/// <param name="a_dtLoggingStart"></param>
		/// <param name="a_dtLoggingEnd"></param>
		public void PopulateDerivedLoggingFunction(EventData objSourceEventData, string a_strSiteName, string a_strChannel, System.TimeSpan a_tsInterval, EventDataBlockTypes a_enEventDataBlockType, System.DateTime a_dtLoggingStart, System.DateTime a_dtLoggingEnd)
		{
			this.SiteName = a_strSiteName ;
			this.Type = (LoggingFunctionType) LoggingFunctionEnum.Unknown ;
			this.ReadingsType = (ReadingsType) ReadingsTypeEnum.Average ;
			this.Name = a_strChannel + " " + Language.ResourceManager.GetString("sr" + a_enEventDataBlockType.ToString());
			this.IsDerived = true ;

			// Derive data from event file container
			this.DerivedDataOrigin = objSourceEventData ;
			this.DataUnits = (DataUnitsType) DataUnitsEnum.Unknown ;
			this.DataInterval = a_tsInterval ;

			// Must be set to false, to ensure that calls to GetFirstReading() and GetNextReading(), 
			// will respect timestamps (and logging intervals) found in the output data file 
			// (otherwise you will always rely on TRENDCONFIG file)
			this.IgnoreIntervalsForReadingsRetrieval = false ;

			// Copy in logging start and stop times (if they are present)
			this.CustomValues["LoggingStartTime"] = a_dtLoggingStart ;
			this.m_DerivedEventDataBlock = objSourceEventData.GetEventDataBlock(a_enEventDataBlockType, a_strChannel) ;
			// (try and) use last and first reads from the XED.SUM file
			if (m_DerivedEventDataBlock != null && this.CustomValues.ContainsKey("LoggingEndTime"))
				this.CustomValues["LoggingEndTime"] = DateTime.ParseExact(m_DerivedEventDataBlock.ExtraParameters["LastRead"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ;
			else // Discrepancies will be found because we seem to be missing the very last data point.
				this.CustomValues["LoggingEndTime"] = a_dtLoggingEnd ;
		}
		#endregion

		/// <summary>
		/// Internal function to determine if a new logged data block overlaps existing blocks, and where
		/// </summary>
		/// <param name="objNewLoggedDataBlock"></param>
		/// <param name="iFirstBlock"></param>
		/// <param name="iLastBlock"></param>
		/// <returns></returns>
		private bool BlockOverlaps(LoggedDataBlock objNewLoggedDataBlock, out int iFirstBlock, out int iLastBlock)
		{
			// Default return values
			iFirstBlock = -1 ;
			iLastBlock = -1 ;
			// When the new block spans all existing data, every block counts as overlapped without
			// testing each one.
			if (this.m_arLoggedDataBlock.Count > 0 && objNewLoggedDataBlock.DataStart <= this.DataStart && objNewLoggedDataBlock.DataFinish >= this.DataFinish)
			{
				// Special case when entire file overlaps with existing data
				iFirstBlock = 0 ;
				iLastBlock = this.m_arLoggedDataBlock.Count - 1 ;
			}
			else
			{
				// Standard case when we need to step through each block checking for overlap
				for (int i = 0 ; i < this.m_arLoggedDataBlock.Count ; i++)
				{
					if (this.m_arLoggedDataBlock[i].Intersect(objNewLoggedDataBlock))
					{
						if (iFirstBlock == -1)
							iFirstBlock = i ;
						iLastBlock = i ;
					}
				}
			}
			return (iFirstBlock >= 0 || iLastBlock >= 0);
		}

		/// <summary>
		/// Add a new block of logged data (with phasing details) that can be retrieved in it's entirety later on,
		/// or in bits and pieces by external calls to the different methods.  Readings are converted from the given
		/// units into the units of this logging function.
		/// </summary>
		/// <param name="dtStart">time of first data value in array of readings</param>
		/// <param name="lstDataReadings">list of data readings</param>
		/// <param name="eDataType">The units the data reading values are currently in</param>
		/// <param name="bFilled">Array of booleans corresponding with the lstDataReadings array, true = corresponding reading was filled rather than original.</param>
		public LoggedDataBlock AddLoggedDataBlock(System.DateTime dtStart, ArrayList lstDataReadings, DataUnitsEnum eDataType, bool [] bFilled)
		{
			// Default result
			LoggedDataBlock objLoggedDataBlock = null ;

			// Check for out of phase data ?
			if (!CheckNewDataPhasing(dtStart))
			{
				DateTime dtStarttimeCheck = this.DataStart ;
				throw new LoggedDataException(String.Format("{0} {1} {2} {3}", resourceManager.GetString("srDataOutOfPhase"), dtStarttimeCheck.ToString("T"), resourceManager.GetString("srNew"), dtStart.ToString("T"))) ;
			}

			// Convert these incoming data items into the units of this logging function
			if (eDataType != this.DataUnits)
			{
				lstDataReadings = new ArrayList(lstDataReadings) ;
				for (int i = 0 ; i < lstDataReadings.Count ; i ++)
					lstDataReadings[i] = DataUnitsType.ConvertUnits((double) lstDataReadings[i], eDataType, this.DataUnits) ;
			}

			// Data can only be added while no retrieval is in progress; after a
			// GetFirstReading/GetNextReading pass ends the position is reset to DateTime(0), and
			// until then adding throws.
			if (m_dtLoggedDataRetrievalReadingPosition.Year <= 1)
			{
				// construct new LoggedDataBlock and add filled flag array
				objLoggedDataBlock = new LoggedDataBlock(this) ;
				objLoggedDataBlock.DataStart = dtStart ;
				// An empty list still makes a one-reading block holding NO_VALUE, so every block
				// has at least one reading.
				if (lstDataReadings.Count > 0)
					objLoggedDataBlock.DataReadings.AddRange(lstDataReadings);
				else					
					objLoggedDataBlock.DataReadings.Add(NO_VALUE);

				// Do a quick scan to determine whether we have only values, only gaps, or mixed
				objLoggedDataBlock.m_bFilled = new bool[bFilled.Length] ;
				int iCounter = 0 ;
				foreach (bool  bVal in bFilled)
				{
					// Indexes lstDataReadings by the filled-flag position, so the flag array must
					// not be longer than the readings list or this throws.
					objLoggedDataBlock.m_bHasGaps |= (((double)lstDataReadings[iCounter]) == NO_VALUE) ;
					objLoggedDataBlock.m_bHasValues |= !(((double)lstDataReadings[iCounter]) == NO_VALUE) ;
					objLoggedDataBlock.m_bFilled[iCounter] = bVal ;
					iCounter ++ ;
				}
				
				// Fast paths: a block wholly after the existing data is appended, and one ending
				// at or before the existing start is put first, keeping the list in time order.
				if (m_arLoggedDataBlock.Count == 0 || objLoggedDataBlock.DataStart > this.DataFinish)
				{
					m_arLoggedDataBlock.Add(objLoggedDataBlock);
				}
				else if (objLoggedDataBlock.DataFinish <= this.DataStart)
				{
					m_arLoggedDataBlock.Insert(0, objLoggedDataBlock);
				}
				else
				{
					// Do we need to embed this new item inside the array, or is this to be added to the end ?
					// New data either replaces all or part of existing block, or is inserted at some position inside the array
					int iBlockFirst ;
					int iBlockLast ;
					if (BlockOverlaps(objLoggedDataBlock, out iBlockFirst, out iBlockLast))
					{
						// Remove the blocks in between the first and last overlapped blocks
						while (iBlockLast - iBlockFirst > 1)
							this.m_arLoggedDataBlock.RemoveAt(-- iBlockLast) ;
						ArrayList arCombinedData = new ArrayList() ;
						ArrayList arCombinedFilled = new ArrayList() ;
						DateTime dtCombinedStart = objLoggedDataBlock.DataStart ;

						// Do we need to create a block group to hold all data in existing block, followed by new item, and the end block ?
						if (objLoggedDataBlock.DataStart > this.m_arLoggedDataBlock[iBlockFirst].DataStart)
						{
							// Create a block of data that fits correctly onto the start of the newly inserted block
							// Get all data before the start of this block
							int iLastData = (int)((objLoggedDataBlock.DataStart - this.m_arLoggedDataBlock[iBlockFirst].DataStart).TotalSeconds / this.DataInterval.TotalSeconds);
							for (int iCount = 0 ; iCount < iLastData ; iCount ++)
							{
								arCombinedData.Add(this.m_arLoggedDataBlock[iBlockFirst].DataReadings[iCount]) ;
								arCombinedFilled.Add(this.m_arLoggedDataBlock[iBlockFirst].m_bFilled.Length > iCount && this.m_arLoggedDataBlock[iBlockFirst].m_bFilled[iCount]) ;
							}
							dtCombinedStart = this.m_arLoggedDataBlock[iBlockFirst].DataStart ;
						}
						// Add new block data
						arCombinedData.AddRange(objLoggedDataBlock.DataReadings) ;
						for (int iCount = 0 ; iCount < objLoggedDataBlock.DataReadings.Count ; iCount ++)
							arCombinedFilled.Add(objLoggedDataBlock.m_bFilled.Length > iCount && objLoggedDataBlock.m_bFilled[iCount]) ;
						// Do we need to append an additional end block ?
						if (objLoggedDataBlock.DataFinish < this.m_arLoggedDataBlock[iBlockLast].DataFinish)
						{
							// Index in the last overlapped block of the first reading after the
							// new block ends, counted back from its finish. Example: 10 readings
							// at 15 min ending 12:00, new block ending 11:00 gives 10 - 3600/900 =
							// 6, so readings 6..9 are kept.
							int iFirstData = (this.m_arLoggedDataBlock[iBlockLast].DataReadings.Count  - (int) ((this.m_arLoggedDataBlock[iBlockLast].DataFinish - objLoggedDataBlock.DataFinish).TotalSeconds / this.DataInterval.TotalSeconds));
							for (int iCount = iFirstData ; iCount < this.m_arLoggedDataBlock[iBlockLast].DataReadings.Count ; iCount ++)
							{
								arCombinedData.Add(this.m_arLoggedDataBlock[iBlockLast].DataReadings[iCount]) ;
								arCombinedFilled.Add(this.m_arLoggedDataBlock[iBlockLast].m_bFilled.Length > iCount && this.m_arLoggedDataBlock[iBlockLast].m_bFilled[iCount]) ;
							}
						}

						// Remove outdated items from the array
						this.m_arLoggedDataBlock.RemoveAt(iBlockLast) ;
						if (iBlockFirst != iBlockLast)
							this.m_arLoggedDataBlock.RemoveAt(iBlockFirst) ;

						// Replace info
						objLoggedDataBlock.DataStart = dtCombinedStart ;
						// The merged readings replace the new block's readings, and the filled
						// flags are merged in the same order so they line up with the readings.
						objLoggedDataBlock.DataReadings = arCombinedData ;
						if (objLoggedDataBlock.m_bFilled.Length > 0 || arCombinedFilled.Contains(true))
							objLoggedDataBlock.m_bFilled = (bool[]) arCombinedFilled.ToArray(typeof(bool)) ;

						// Add block in correct place
						m_arLoggedDataBlock.Insert(iBlockFirst, objLoggedDataBlock) ;
					}
					else
					{
						for (int iCount = 1 ; iCount < this.m_arLoggedDataBlock.Count ; iCount ++)
						{
							// A block that lies fully in a gap between two neighbouring blocks is
							// inserted there, so the list stays in time order.
							if (objLoggedDataBlock.DataStart > this.m_arLoggedDataBlock[iCount - 1].DataFinish && objLoggedDataBlock.DataFinish < this.m_arLoggedDataBlock[iCount].DataStart)
							{
								this.m_arLoggedDataBlock.Insert(iCount, objLoggedDataBlock) ;
								break ;
							}
							else
							{
								// Neighbouring blocks that are not exactly one second apart leave
								// a gap; the parts of the new block that fall into that gap are
								// cut out and inserted between them.
								System.DateTime dteNextPoint = this.m_arLoggedDataBlock[iCount - 1].DataFinish ;
								dteNextPoint = dteNextPoint.AddSeconds(1.0);
								if(!dteNextPoint.Equals(this.m_arLoggedDataBlock[iCount].DataStart))
								{
									// get data from the end of the previous existing data block
									LoggedDataBlock objLoggedDataBlockTemp = null;
									if (objLoggedDataBlock.DataStart <= this.m_arLoggedDataBlock[iCount - 1].DataFinish &&
										this.m_arLoggedDataBlock[iCount - 1].DataFinish <= objLoggedDataBlock.DataFinish)
										objLoggedDataBlockTemp = objLoggedDataBlock.GetDataFrom(this.m_arLoggedDataBlock[iCount - 1].DataFinish.AddSeconds(1.0));

									//get data upto the start of the existing data block from the start of new data block.
									if (objLoggedDataBlock.DataStart <= this.m_arLoggedDataBlock[iCount].DataStart
										&& this.m_arLoggedDataBlock[iCount].DataStart <= objLoggedDataBlock.DataFinish.AddSeconds(1.0))
									{
										if (objLoggedDataBlockTemp == null)
											objLoggedDataBlockTemp = objLoggedDataBlock.GetDataUpto(this.m_arLoggedDataBlock[iCount].DataStart.AddSeconds(-1.0));
										else
											objLoggedDataBlockTemp = objLoggedDataBlockTemp.GetDataUpto(this.m_arLoggedDataBlock[iCount].DataStart.AddSeconds(-1.0));
									}

									if (objLoggedDataBlockTemp != null)
									{
										this.m_arLoggedDataBlock.Insert(iCount, objLoggedDataBlockTemp) ;
									}
								}
							}
						}
					}
				}
			
				// Cause statistics to recalculate upon next visit to points
				m_bRecalculateStatistics = true ;
			}
			else
			{
				throw new LoggedDataException(resourceManager.GetString("srUnableToAddData")) ;
			}
            return objLoggedDataBlock;
		}
		
		/// <summary>
		/// Add all blocks of logged data held by another logging function
		/// </summary>
		public void AddLoggedDataBlock(LoggingFunction objLoggingFunction)
		{
			foreach (LoggedDataBlock objLoggedDataBlock in objLoggingFunction.m_arLoggedDataBlock)
				AddLoggedDataBlock(objLoggedDataBlock.DataStart, objLoggedDataBlock.DataReadings, objLoggingFunction.DataUnits, objLoggedDataBlock.m_bFilled) ;
		}

		// Just the essential items listed
		public void AddLoggedDataBlock(System.DateTime dtStart, ArrayList arReadings, DataUnitsEnum eDataType)
		{
			AddLoggedDataBlock(dtStart, arReadings, eDataType, new bool[]{}) ;
		}

		// Just the essential items listed
		public LoggedDataBlock AddLoggedDataBlock(System.DateTime dtStart, double [] arReadings, DataUnitsEnum eDataType)
		{
			ArrayList arList = new ArrayList() ;
			foreach (double dVal in arReadings)
				arList.Add(dVal) ;
			return AddLoggedDataBlock(dtStart, arList, eDataType, new bool[]{}) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart)
		{
			return GetFirstReading(out dReading, out dtReading, dtStart, this.DataUnits, this.m_bSnapToNearestRetrivalDataReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart, bool bSnapToNearestReading)
		{
			return GetFirstReading(out dReading, out dtReading, dtStart, this.DataUnits, bSnapToNearestReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading)
		{
			return GetFirstReading(out dReading, out dtReading, this.DataStart, this.DataUnits, this.m_bSnapToNearestRetrivalDataReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, bool bSnapToNearestReading)
		{
			return GetFirstReading(out dReading, out dtReading, this.DataStart, this.DataUnits, bSnapToNearestReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DataUnitsEnum eDataUnits)
		{
			return GetFirstReading(out dReading, out dtReading, this.DataStart, (DataUnitsType) eDataUnits, this.m_bSnapToNearestRetrivalDataReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart, DataUnitsEnum eDataUnits)
		{
			return GetFirstReading(out dReading, out dtReading, dtStart, (DataUnitsType) eDataUnits, this.m_bSnapToNearestRetrivalDataReading) ;
		}

		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DataUnitsEnum eDataUnits, bool bSnapToNearestReading)
		{
			return GetFirstReading(out dReading, out dtReading, this.DataStart, (DataUnitsType) eDataUnits, bSnapToNearestReading) ;
		}

		// Allow the user to set the start time at a time BEFORE the first data time
		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading) 
		{
			return GetFirstReading(out dReading, out dtReading, dtStart, objDataUnits, bSnapToNearestReading, false) ;
		}

		// Allow the user to set the start time at a time BEFORE the first data time
		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading, bool bStartAtFirstValidReading) 
		{
			bool bFilled = false ;
			return GetFirstReading(out dReading, out dtReading, dtStart, objDataUnits, bSnapToNearestReading, bStartAtFirstValidReading, out bFilled) ;
		}

		/// <summary>
		/// Get the first reading, starting at a certain time
		/// </summary>
		/// <param name="dReading"></param>
		/// <param name="dtReading"></param>
		/// <param name="dtStart"></param>
		/// <param name="objDataUnits"></param>
		/// <param name="bSnapToNearestReading"></param>
		/// <param name="bStartAtFirstValidReading"></param>
		/// <param name="bFilled"></param>
		/// <returns></returns>
		public bool GetFirstReading(out double dReading, out System.DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading, bool bStartAtFirstValidReading, out bool bFilled) 
		{
			// Intialise data reading retrieval process to start a given time
			m_bSnapToNearestRetrivalDataReading = bSnapToNearestReading ;
			m_dtLoggedDataRetrievalReadingPosition = dtStart ;
			// Optionally, start at the first set value or at the dtStart request time
			if (bStartAtFirstValidReading && m_dtLoggedDataRetrievalReadingPosition < DataStart)
				m_dtLoggedDataRetrievalReadingPosition = DataStart ;
			m_objRetrievalDataUnits = objDataUnits ;
			if (IgnoreIntervalsForReadingsRetrieval)
			{
				m_iLoggedDataRetrievalIndex = 0 ;
				m_iDataReadingRetrievalIndex = 0 ;
			}

			dReading				= LoggingFunction.NO_VALUE ;
			bool bResult			= false ;
			dtReading				= new DateTime() ;
			bFilled				= false ;
			// Retrieval runs up to the last block's finish; with no blocks this returns false with
			// NO_VALUE and a zero time.
			return (m_arLoggedDataBlock.Count > 0 && GetNextReading(out dReading, out dtReading, m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish, ref bResult, out bFilled)) ;
		}

		public bool GetNextReading(out double dReading, out System.DateTime dtReading)
		{
			// Uses the last block, so this overload needs at least one block of data.
			return GetNextReading(out dReading, out dtReading, m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish) ;
		}

		public bool GetNextReading(out double dReading, out System.DateTime dtReading, System.DateTime dtFinish)
		{
			bool bValidReading = false ;
			return GetNextReading(out dReading, out dtReading, dtFinish, ref bValidReading) ;
		}

		/// <summary>
		/// Get the next reading, that doesn't exceed the specified finishing time.
		/// </summary>
		/// <param name="dReading"></param>
		/// <param name="dtReading"></param>
		/// <param name="dtFinish"></param>
		/// <param name="bValidReading"></param>
		/// <returns></returns>
		public bool GetNextReading(out double dReading, out System.DateTime dtReading, System.DateTime dtFinish, ref bool bValidReading)
		{
			bool bFilled ;
			return GetNextReading(out dReading, out dtReading, dtFinish, ref bValidReading, out bFilled) ;
		}

		public bool GetNextReading(out double dReading, out System.DateTime dtReading, System.DateTime dtFinish, ref bool bValidReading, out bool bFilled)
		{
			bool bResult			= false ;
			bValidReading			= false ;
			dReading				= LoggingFunction.NO_VALUE ;
			bFilled = false ;
			dtReading				= m_dtLoggedDataRetrievalReadingPosition ;
			// If ignoring intervals, just blindly return next sequential reading
			// Used in QuickComparisonPlots to ensure data can always be found once start and end times stored.
			if (IgnoreIntervalsForReadingsRetrieval)
			{
				// In index mode readings are returned in storage order across blocks, ignoring
				// timestamps; the block index moves on once the current block is used up.
				if (m_iDataReadingRetrievalIndex >= m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataReadings.Count)
				{
					m_iLoggedDataRetrievalIndex ++ ;
					m_iDataReadingRetrievalIndex = 0 ;
				}
				bResult = m_iLoggedDataRetrievalIndex < m_arLoggedDataBlock.Count ;
				if (bResult)
				{
					dReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex][m_iDataReadingRetrievalIndex] ;
					LoggedDataBlock objLoggedDataBlock = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex] ;
					bFilled = objLoggedDataBlock.m_bFilled.Length > 0 && objLoggedDataBlock.m_bFilled[m_iDataReadingRetrievalIndex] ;
					m_iDataReadingRetrievalIndex ++ ;
					// In index mode the returned time is the block start plus the reading count in
					// seconds, not in intervals, and it is read after the index moves on.
					dtReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataStart.AddSeconds(m_iDataReadingRetrievalIndex) ;
				}
			}
			else
			{
				// With snapping, a requested time within half an interval of a reading's stamp
				// matches that reading. Example: 15 min interval gives a window of 450 s either
				// side.
				double dHalfInterval = (m_bSnapToNearestRetrivalDataReading ? this.DataInterval.TotalSeconds / 2.0 : 0) ;
				// The finish is widened by the snapping window so that a last reading stamped
				// exactly at dtFinish is still returned.
				bResult = (m_dtLoggedDataRetrievalReadingPosition < dtFinish.AddSeconds(dHalfInterval)) ;
				if (bResult)
				{
					// A false result means no block is currently selected, so the block and
					// reading holding the retrieval position are searched for again below.
					if (!GetNextDataReading(ref dReading, ref dtReading, out bFilled))
					{
						// Clear internal stored flags so that we can go to the next reading block to get a new set of points
						// Row : DateTimeRetrieval: 22/03/2000 16:00:00  LastData: XX
						// Entry(0): DateTime = 21/03/2000 20:00:00		 REMOVE BACK TILL HERE (or at the next block start)
						// Entry(1): DateTime = 22/03/2000 12:00:00		 REMOVE BACK TILL HERE (or at the next block start)
						// Entry(2): DateTime = 23/03/2000 01:00:00		
                        
						string strLastData		= dtReading.ToString("dd/MM/yy HH:mm") ;
						string strRetrievalTime = m_dtLoggedDataRetrievalReadingPosition.ToString("dd/MM/yy HH:mm") ;
						for (int i = 0; i< m_arLoggedDataBlock.Count ; i++)
						{
                            // The position has reached the snapping window of the next block, so
                            // the search moves on to it.
                            if (i < m_arLoggedDataBlock.Count - 1 && m_dtLoggedDataRetrievalReadingPosition >= (m_arLoggedDataBlock[i + 1].DataStart).AddSeconds(-dHalfInterval))
							    m_iLoggedDataRetrievalIndex = i + 1;
                            else if (DateTime.Compare(m_dtLoggedDataRetrievalReadingPosition, m_arLoggedDataBlock[i].DataFinish.AddSeconds(dHalfInterval)) >= 0)
                            {
                                m_iLoggedDataRetrievalIndex = i + 1;
                            }
							else
							{
								// The position lies before this block's window, in a gap between
								// blocks; no reading is returned for this step but the position
								// still advances.
								if (DateTime.Compare(m_dtLoggedDataRetrievalReadingPosition,m_arLoggedDataBlock[i].DataStart.AddSeconds(-dHalfInterval)) <= 0)
								{
									m_iLoggedDataRetrievalIndex = -1;
									break;
								}

								m_iLoggedDataRetrievalIndex = i;
								DateTime startTime = m_arLoggedDataBlock[i].DataStart;
							    startTime = startTime.AddSeconds(-dHalfInterval);
							    DateTime endTime = m_arLoggedDataBlock[i].DataStart.AddSeconds(dHalfInterval);
							    bValidReading = false;

							    // Walks the reading windows of block i until one contains the
							    // retrieval position, then reads that reading and leaves the
							    // indices pointing at the next.
							    for (m_iDataReadingRetrievalIndex = 0; m_iDataReadingRetrievalIndex < m_arLoggedDataBlock[i].DataReadings.Count ; m_iDataReadingRetrievalIndex++)
							    {
								    if (this.m_dtLoggedDataRetrievalReadingPosition >= startTime && this.m_dtLoggedDataRetrievalReadingPosition <= endTime)
								    {
									    bValidReading = GetNextDataReading(ref dReading, ref dtReading, out bFilled);
									    break;
								    }

								    startTime = startTime.AddSeconds(DataInterval.TotalSeconds);
								    endTime   = endTime.AddSeconds(DataInterval.TotalSeconds);
							    }
							    if(!bValidReading)
							    {
								    m_iLoggedDataRetrievalIndex = -1 ;
								    m_iDataReadingRetrievalIndex = -1 ;
							    }
								break;
							}
						}
					}
					else
						bValidReading = true;

					// The position always moves on by one interval, so gaps between blocks are
					// stepped over one empty reading at a time.
					m_dtLoggedDataRetrievalReadingPosition = m_dtLoggedDataRetrievalReadingPosition.AddSeconds(DataInterval.TotalSeconds);
				}
				else
				{
					// The pass has reached its finish, early or at the end of the data, so the
					// position is reset and data can be added again.
					m_dtLoggedDataRetrievalReadingPosition = new DateTime(0) ;
					m_iLoggedDataRetrievalIndex = -1 ;
					m_iDataReadingRetrievalIndex = -1 ;
				}
				// Only real readings are converted; NO_VALUE is passed back unchanged so callers
				// can still recognise it.
				if (dReading != LoggingFunction.NO_VALUE)
					dReading = DataUnitsType.ConvertUnits(dReading, this.DataUnits, this.m_objRetrievalDataUnits) ;
				// Clear data if we haven't retrieved ANYTHING
				else if (m_arLoggedDataBlock.Count == 0 || m_dtLoggedDataRetrievalReadingPosition >= m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish.AddSeconds(DataInterval.TotalSeconds))
					bResult = false ;
			}
			return bResult ;
		}

		/// <summary>
		/// Return a reading that contains the given time span.  No interpolation is done, as this gives false values over the range of data that it is interpolated over.
		/// </summary>
		/// <param name="dateTime"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public bool GetReadingContaining(DateTime dateTime, out double d)
		{
			d = 0.0 ;
			foreach (LoggedDataBlock oneBlock in m_arLoggedDataBlock)
			{
				if (oneBlock.GetReadingContaining(dateTime, out d))
				{
					return true ;
				}
			}
			return false ;
		}


		public double GetReading(ref System.DateTime dtReading)
		{
			return GetReading(ref dtReading,true, this.DataUnits) ;
		}

		public double GetReading(ref System.DateTime dtReading, DataUnitsEnum eDataUnits)
		{
			return GetReading(ref dtReading,true, eDataUnits) ;
		}

		public double GetReading(ref System.DateTime dtReading, bool bSnapToNearestReading)
		{
			return GetReading(ref dtReading, bSnapToNearestReading, this.DataUnits) ;
		}

		public double GetReading(ref System.DateTime dtReading, bool bSnapToNearestReading, DataUnitsEnum eDataUnits)
		{
			double outputVal = LoggingFunction.NO_VALUE;
			
			double halfInterval  = (bSnapToNearestReading ? this.DataInterval.TotalSeconds / 2.0 : 0); 
            foreach (LoggedDataBlock block in m_arLoggedDataBlock)
			{
				if (dtReading >= block.DataStart.AddSeconds(-halfInterval) && dtReading <= block.DataFinish.AddSeconds(halfInterval))
				{
					// Index of the reading whose snapping window holds the time. Example: block
					// start 08:00, 15 min interval, asking for 08:20 gives (1200 + 450) / 900 = 1,
					// the 08:15 reading.
					int iIndex = (int) (((dtReading - block.DataStart).TotalSeconds + halfInterval) / this.DataInterval.TotalSeconds);
                    // Limit to one block only
                    if (bSnapToNearestReading)
                    {
                        // With snapping the index is clamped to the block, so times in the half
                        // interval past either end return the end reading.
                        if (iIndex < 0)
                            iIndex = 0;
                        else if (iIndex > block.DataReadings.Count - 1)
                            iIndex = block.DataReadings.Count - 1;
                    }                    
                    if (!(iIndex < 0 || iIndex > (block.DataReadings.Count - 1)))
					{
						// The time passed in is moved onto the stamp of the reading that was
						// returned.
						dtReading = block.DataStart.AddSeconds(iIndex * this.DataInterval.TotalSeconds);
						outputVal = (double) block.DataReadings[iIndex] ;
					}
					// Only the first block whose range holds the time is looked at.
					break;
				}
			}
			if (outputVal != LoggingFunction.NO_VALUE)
				outputVal = DataUnitsType.ConvertUnits(outputVal, this.DataUnits, eDataUnits) ;
			return outputVal ;
		}

		
		#region General functions
		/// <summary>
		/// Check that A datestart time corresponds to a valid logged data time ?  If not, make it.
		/// </summary>
		/// <returns></returns>
		public bool CheckValidStartTime(ref System.DateTime a_objStartTime)
		{
			bool bRetVal = false ;
			int iLastBlock = this.m_arLoggedDataBlock.Count-1 ;
			if (this.m_arLoggedDataBlock.Count > 1)
			{
				for (int i = iLastBlock ; i > 0 ; i --)
				{
					// Looks for a start time in a gap between blocks and moves it up to the next
					// block's start; times inside a block or before the first are left as they
					// are.
					if (a_objStartTime > this.m_arLoggedDataBlock[i-1].DataFinish)
					{
						if (a_objStartTime <= this.m_arLoggedDataBlock[i].DataStart)
						{
							a_objStartTime = this.m_arLoggedDataBlock[i].DataStart ;
							bRetVal = true ;
							break ;
						}
					}
				}
			}
			return bRetVal ;
		}
		#endregion

		/// <summary>
		/// Load the logged data for this logging function from an XML document
		/// Note - Very Basic Error Checking in this file
		/// </summary>
		/// <param name="a_XMLDocument">XML document containing logging function data</param>
		/// <returns>true if at least one data pair was obtained</returns>
		public bool LoadXMLData(System.Xml.XmlDocument a_XMLDocument)
		{
			bool bResult = false ;
			// Numbers and dates are parsed in the fixed default culture; the caller's culture is
			// put back in the finally block even on failure.
			System.Globalization.CultureInfo containingCulture = System.Threading.Thread.CurrentThread.CurrentCulture ;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(LoggingFunction.DEFAULT_CULTURE) ;
			try
			{
                m_arDataLabels.Clear();

				// Get the XML node associated with the site name stored inside our XML <LoggingFunction> string
				System.Xml.XmlNodeList siteNodeList = a_XMLDocument.GetElementsByTagName( "Site" );
                // Must get me a site !
				if (siteNodeList.Count > 0 )
				{
                    // Get data labels before reading other and copy locally preserving coordinates
                    System.Xml.XmlNodeList dataLabelNodeList = a_XMLDocument.GetElementsByTagName("DataLabels");
                    if (dataLabelNodeList.Count > 0)
                    {
                        if (dataLabelNodeList[0].ChildNodes.Count > 0)
                            foreach (System.Xml.XmlElement objXMLNode in dataLabelNodeList[0].ChildNodes)
                                if (objXMLNode.Attributes.Count > 0)
                                {
                                    double X = Convert.ToDouble(this.GetXMLAttributeValue(objXMLNode, "X", "no X co-ordinate"));
                                    double Y = Convert.ToDouble(this.GetXMLAttributeValue(objXMLNode, "Y", "no Y co-ordinate"));
                                    double Width = Convert.ToDouble(this.GetXMLAttributeValue(objXMLNode, "Width", "no width"));
                                    double Height = Convert.ToDouble(this.GetXMLAttributeValue(objXMLNode, "Height", "no width"));
                                    DateTime dtPoint = DateTime.Parse(this.GetXMLAttributeValue(objXMLNode, "DateTime", "no date time"));
                                    string strText = this.GetXMLAttributeValue(objXMLNode, "Text", "no text found");                                    

                                    // version (optional)
                                    LoggingFunction.DataLabel.VersionEnum enVersion = (LoggingFunction.DataLabel.VersionEnum) Enum.Parse(typeof(LoggingFunction.DataLabel.VersionEnum), GetXMLAttributeValue(objXMLNode, "Version", LoggingFunction.DataLabel.VersionEnum.OriginalGraph.ToString())); 

                                    // create
                                    m_arDataLabels.Add(new LoggingFunction.DataLabel(X, Y, Width, Height, dtPoint, strText, enVersion)); ;
                                }
                    }
					this.SiteName = GetXMLAttributeValue(siteNodeList[0], "ID", "No site ID found for site");
					// Get the logging function node 
					System.Xml.XmlNodeList loggingFunctionNodeList = a_XMLDocument.GetElementsByTagName("LoggingFunction");
				
					if (loggingFunctionNodeList.Count > 0)
					{
						// Missing attributes return the fallback text instead, so for Type,
						// ReadingsType, Interval and Units the fallback text is what gets parsed.
						this.Name = GetXMLAttributeValue(loggingFunctionNodeList[0], "Name", this.SiteName + LoggingFunction.resourceManager.GetString("srNoNameFound")) ;
						this.Type = (LoggingFunctionType) LoggingFunctionType.Parse(GetXMLAttributeValue(loggingFunctionNodeList[0], "Type", String.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srNoTypeFound"), this.Name))) ;
						this.ReadingsType = (ReadingsType) CommonData.ReadingsType.Parse(GetXMLAttributeValue(loggingFunctionNodeList[0], "ReadingsType", String.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srNoReadingsTypeFound"), this.Name))) ;
						
						string strTemp = GetXMLAttributeValue(loggingFunctionNodeList[0], "Interval", String.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srDataUnitsNotFound"), this.Name)) ;
						try
						{
							this.DataInterval = TimeSpan.FromSeconds(Convert.ToDouble(strTemp)) ;
							// An interval that rounds to zero microseconds is rejected; the catch
							// below wraps that and any parse error in one invalid-interval
							// exception.
							if (Convert.ToInt64(this.DataInterval.TotalMilliseconds * 1000) == 0)
								throw new LoggedDataException(String.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataIntervalMustBeGreater"), this.Name)) ;
						}
						catch(System.Exception exceptionThrown)
						{
							throw new LoggedDataException(String.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataIntervalInvalid"), this.Name), exceptionThrown) ;
						}
						this.DataUnits = (DataUnitsType) DataUnitsType.Parse(GetXMLAttributeValue(loggingFunctionNodeList[0], "Units", String.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataUnitsNotFound"), this.Name)), (this.Type.LoggingFunctionEnum == LoggingFunctionEnum.pH)) ;
						this.IsDerived = ((loggingFunctionNodeList[0] as XmlElement).HasAttribute("Derived") && loggingFunctionNodeList[0].Attributes["Derived"].Value.ToUpper() == "TRUE") ;
					
						// Get a list of all the logged data nodes
						System.Xml.XmlNodeList loggedDataNodeList = a_XMLDocument.GetElementsByTagName("LoggedData");
					
						// If no logged data to load exit
						if (loggedDataNodeList.Count > 0 )
						{
							foreach ( System.Xml.XmlNode loggedNode in loggedDataNodeList )
							{
								System.DateTime dtStartDate = new System.DateTime(0) ;
								strTemp = GetXMLAttributeValue( loggedNode, "DTG", String.Format(SiteName + ": Start time not found for logged data specified ({0})", this.Name));
								// bSuccess is only cleared just before a throw, so it is always
								// true by the time it is tested below.
								bool bSuccess = true ;	// default assumption : still valid even if wrongly rounded data entered
								try
								{
									dtStartDate = System.DateTime.Parse( strTemp );
								}
								catch(System.Exception InvalidDataTime)
								{
									// Return false, save exception and abandon this data block
									bSuccess = false ; // Overrides initial setup of field
									// Critical exception - warn user else no point graphing anything
									throw new LoggedDataException(String.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srInvalidStartTime"), this.Name), InvalidDataTime) ;
								}

								if (bSuccess)
								{
									System.Xml.XmlNodeList dataNodeList = loggedNode.ChildNodes;

									// Construct array of log item entries
									try
									{
										ArrayList arItems = new ArrayList();
										ArrayList filledList = new ArrayList();
										foreach( XmlNode dataNode in dataNodeList)
										{
											// Array storing which values in the arrItems are filled
											if ((dataNode as XmlElement).HasAttribute("filled"))
											{
												bool bFilled = (dataNode.Attributes["filled"].Value.ToUpper() == "TRUE") ;
												filledList.Add(bFilled) ;
											}

											double d = EventConfig.ParseDouble(dataNode.InnerText) ;
											// Infinite or NaN values are stored as gaps.
											if (Double.IsInfinity(d) || Double.IsNaN(d))
											{
												d = CommonData.LoggingFunction.NO_VALUE ;
											}
											arItems.Add( d );
										}
										// A LoggedData element with no children still gives a
										// block holding a single gap reading.
										if (arItems.Count == 0)
										{
											arItems.Add(NO_VALUE) ;
										}
										// Extract extra data into traditionnal bool array
										bool [] filledFlags = new bool[filledList.Count] ;
										for (int i=0; i < filledList.Count ; i ++)
											filledFlags[i] = (bool) filledList[i] ;
										
										// Add the block of readings
										LoggedDataBlock block = AddLoggedDataBlock(dtStartDate, arItems, this.DataUnits, filledFlags) ;
									}
									catch( FormatException )
									{
										throw new LoggedDataException(String.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srInvalidDataFound"), this.Name)) ;
									}
								}
								// Only reached after all blocks load, since every failure above
								// throws.
								bResult = true ;
							}
						}
						else
							throw new LDNoDataFoundException(this.SiteName, this.Name, ERROR_MESSAGE_FORMAT) ;
					}
					else
						throw new LoggedDataException(String.Format("{0} {1}", SiteName, resourceManager.GetString("srNoLoggingFunctionsFound"))) ;
				}
				else
					throw new LoggedDataException(resourceManager.GetString("srNoSitesFound"));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = containingCulture ;
			}
			return bResult ;
		}


		/// <summary>
		/// Get the XML representation of the current logging function
		/// </summary>
		/// <returns></returns>
		public System.Xml.XmlDocument GetXMLData()
		{
			// Set the cursor to a wait cursor as this is a potentially slow operation.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			XmlDocument xmlResult = new XmlDocument() ;
			// Numbers and dates are written using the default culture
			System.Globalization.CultureInfo containingCulture = System.Threading.Thread.CurrentThread.CurrentCulture ;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(LoggingFunction.DEFAULT_CULTURE) ;
			try	
			{
				// Create main node with all constituent parts as sub-nodes 
				// Creates an XML document of the form
				//<LoggingFunction Name="" Type="" ReadingsType="" Interval="" Units="">
				//     <LoggedData DTG = timestamp>
				//		   <d filled="boolean">val</d>
				//		   <d>val2</d>
				//	</LoggedData>
				//  <!-- Repeat the <LoggedData> tags as many times as necessary for each block -->
				//</LoggingFunction>
				try
				{
					XmlElement rootElement = xmlResult.DocumentElement ;
					if (rootElement == null)
						rootElement = xmlResult.AppendChild(xmlResult.CreateElement(XML_HEADER)) as XmlElement ;
					rootElement.SetAttribute("xmlns", String.Format("{0}/{1:F2}", XML_NAMESPACE_PREFIX, XML_VERSION)) ;

					XmlElement objSite = xmlResult.CreateElement("Site") ;
					objSite.SetAttribute("ID", this.SiteName) ;
					rootElement.AppendChild(objSite) ;
					{
						XmlElement objLoggingFunction = xmlResult.CreateElement("LoggingFunction") ;
                        objLoggingFunction.SetAttribute("Name", Name);
                        objLoggingFunction.SetAttribute("Type", Type.ToString(true));
                        objLoggingFunction.SetAttribute("ReadingsType", ReadingsType.ToString(true));
						objLoggingFunction.SetAttribute("Interval", this.DataInterval.TotalSeconds.ToString()) ;
						objLoggingFunction.SetAttribute("Units", this.DataUnits.ToString(true,true)) ;
						if (IsDerived)
							objLoggingFunction.SetAttribute("Derived", "true") ;
						objSite.AppendChild(objLoggingFunction) ;
						{
							foreach (LoggedDataBlock objLoggedDataBlock in this.m_arLoggedDataBlock)
							{
								XmlElement objLoggedData = xmlResult.CreateElement("LoggedData") ;
								// The start time is written in the default culture set above,
								// which is the same culture LoadXMLData parses with.
								objLoggedData.SetAttribute("DTG", objLoggedDataBlock.DataStart.ToShortDateString() + " " + objLoggedDataBlock.DataStart.ToString("T")) ;
								objLoggingFunction.AppendChild(objLoggedData) ;
								int iCounter = 0 ;
								foreach (double dData in objLoggedDataBlock.DataReadings)
								{
									XmlElement objData = xmlResult.CreateElement("d") as XmlElement ;
									// The filled attribute is only written while flags are left,
									// so readings past the end of a shorter flag array get none.
									if (objLoggedDataBlock.m_bFilled.Length > 0 && objLoggedDataBlock.m_bFilled.Length > iCounter)
										objData.SetAttribute("filled", objLoggedDataBlock.m_bFilled[iCounter] ? "True" : "False") ;
                                    objData.InnerText = dData.ToString();
									objLoggedData.AppendChild(objData) ;
									iCounter ++ ;
								}
							}
                            XmlElement objDataLabels = xmlResult.CreateElement("DataLabels");
                            // The DataLabels element is only added when labels exist; on load, a
                            // file without it leaves the label list empty.
                            if (this.m_arDataLabels.Count > 0)
                            {
                                objSite.AppendChild(objDataLabels);
                                foreach (LoggingFunction.DataLabel objDataLabel in this.m_arDataLabels)
                                {
                                    XmlElement objLabel = xmlResult.CreateElement("DataLabel");
                                    objLabel.SetAttribute("X", objDataLabel.LabelRectangle.X.ToString());
                                    objLabel.SetAttribute("Y", objDataLabel.LabelRectangle.Y.ToString());
                                    objLabel.SetAttribute("Width", objDataLabel.LabelRectangle.Width.ToString());
                                    objLabel.SetAttribute("Height", objDataLabel.LabelRectangle.Height.ToString());
                                    objLabel.SetAttribute("Version", objDataLabel.Version.ToString());
                                    objLabel.SetAttribute("DateTime", objDataLabel.LabelDateTime.ToString());
                                    objLabel.SetAttribute("Text", objDataLabel.Text);
                                    objDataLabels.AppendChild(objLabel);                                
                                }
                            }
						}
					}
				}
				catch
				{
					// On failure, return whatever has been built so far
					return xmlResult;
				}
			}
			finally
			{
				// Restore culture and cursor to their prior state.
				System.Threading.Thread.CurrentThread.CurrentCulture = containingCulture ;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
			return xmlResult ;
		}

		/// <summary>
		/// Split the name using space delimiters, return first + all but last entry back as one big value.
		/// typical form : <site name> <logging function name> <1a or 2b if appropriate>
		/// </summary>
		/// <returns></returns>
		public string SplitName()
		{
			return SplitName(false) ;
		}

		public string SplitName(bool a_blnDerivedData)
		{
			string strTitle	= this.Name ;
			string [] arrTitle	= strTitle.Split(new char[]{' '}, 100) ;
			// A single-word name is reduced to the first channel id it contains, or to an empty
			// string when none match.
			if (arrTitle.Length == 1)
			{
				string [] arrCombinedChannelIds = new string[ChannelConfig.CHANNEL_IDS.Length+ChannelConfig.OLD_CHANNEL_IDS.Length] ;
			    System.Array.Copy(ChannelConfig.CHANNEL_IDS, 0, arrCombinedChannelIds, 0, ChannelConfig.CHANNEL_IDS.Length) ;
				// The old ids are copied in directly after the current ids.
				System.Array.Copy(ChannelConfig.OLD_CHANNEL_IDS, 0, arrCombinedChannelIds, ChannelConfig.CHANNEL_IDS.Length, ChannelConfig.OLD_CHANNEL_IDS.Length) ;
				string result = "";
				foreach(string token in arrCombinedChannelIds)
				{
					// if we find a matched token
					if(arrTitle[0].IndexOf(token, 0, arrTitle[0].Length) >= 0)
					{
						result = token;
						break;
					}
				}
				arrTitle[0] = result;
			}

			bool isFlowFunction = (this.Type.ToString() == LoggingFunctionEnum.Flow.ToString());
			if(a_blnDerivedData)
				strTitle			= arrTitle[0] ;
			else
				strTitle			= arrTitle[arrTitle.Length - 1] ;

			// The bare channel numbers 1 and 2 become D1a/D2a for flow and A1/A2 for others.
			if (strTitle == "1" || strTitle == "2")
			{
				if (isFlowFunction)
					strTitle = "D" + strTitle + "a" ;
				else
					strTitle = "A" + strTitle ;
			}
			return strTitle ;
		}

		#region Static Methods

		/// <summary>
		/// Check to see if this reading is the one we ignore as being no value.
		/// </summary>
		/// <param name="dValue"></param>
		/// <returns></returns>
		public static bool IsNoValueReading(double dValue)
		{
		    // Compares in hundredths after truncating to int, so values within one hundredth of
		    // NO_VALUE on the far side from zero also count as no value.
		    return (((int)(dValue * 100)) == (int)(NO_VALUE * 100)) ;
		}
		
		// Check if this value is zero
		public static bool IsZeroValue(double dValue)
		{
			return IsZeroValue(dValue, 4);
		}

		// Check if this value is zero, but allow user to specify the number of decimal places of accuracy.
		public static bool IsZeroValue(double dValue, int iDecimalPlaces)
		{
			// Rounds to the given number of decimal places. Example: with 4 places, 0.00004 counts
			// as zero and 0.00006 does not.
			return Convert.ToInt64(dValue * Math.Pow(10,iDecimalPlaces)) == 0 ;
		}
		#endregion

        #region DataLabel Class

        public class DataLabel
        {
            // Note - This label originally was drawn off by 1 unit - so this is an indication of what Graph version we are on
            public enum VersionEnum { OriginalGraph, Graph2, Unknown }  // will be used to tell when an adjustment needs to be made for drawing the label
            public VersionEnum Version = VersionEnum.OriginalGraph;

            public class SerialRect
            {
                public double X = 0.0;
                public double Y = 0.0;
                public double Width = 0.0;
                public double Height = 0.0;

                public SerialRect(double a_X, double a_Y, double a_Width, double a_Height)
                {
                    X = a_X;
                    Y = a_Y;
                    Width = a_Width;
                    Height = a_Height;
                }
            }

            private SerialRect m_rcLabel;
            private DateTime m_dtPoint;
            private string m_strText;

            // The location of the label
            public SerialRect LabelRectangle
            {
                get
                {
                    return m_rcLabel;
                }
                set
                {
                    m_rcLabel = value;
                }
            }

            // The datetime coordinate on the point
            public DateTime LabelDateTime
            {
                get
                {
                    return m_dtPoint;
                }
            }

            // The text
            public string Text
            {
                get
                {
                    return m_strText;
                }
                set
                {
                    m_strText = value;
                }
            }

            public DataLabel(SerialRect a_rcLabel, DateTime a_dtPoint, string a_strText)
            {
                m_rcLabel = a_rcLabel;
                m_dtPoint = a_dtPoint;
                m_strText = a_strText;
            }

            public DataLabel(double X, double Y, double Width, double Height, DateTime a_dtPoint, string a_strText)
            {
                m_rcLabel = new SerialRect(X, Y, Width, Height);
                m_dtPoint = a_dtPoint;
                m_strText = a_strText;
            }

            public DataLabel(double X, double Y, double Width, double Height, DateTime a_dtPoint, string a_strText, VersionEnum a_Version)
                : this(X, Y, Width, Height, a_dtPoint, a_strText)
            {
                Version = a_Version;
            }

        }
        #endregion

		#region PUBLIC DATA
		public const string DEFAULT_CULTURE = "en-GB" ;

		// Must be same as XMLRootNodeName
		// Version history - 2.01
		// Added filled attribute to <d> nodes
		// Changed the root node to <PWLDML> with a versioned namespace
		// Cause the PWLDML document to fail validation and thereby invoke fallback (parser version 1.00)
		public const string XML_NAMESPACE_PREFIX = "http://www.valmebex.co.uk/dallerex" ;
		#endregion
		#region INTERNAL CONSTANTS
		// The suffix added on to the resource identifiers in static data above - when the retrieved value is plural.
		const string PLURAL_STRING_RESOURCE_SUFFIX	= "Plural" ;

		// Attribute Header field limit
		const int MAX_SITE_ID_LENGTH				= 5;
		
		// Version of XML file
		const double XML_VERSION					= 1.00;		

		// Basic header used to identify XML file
		const string XML_HEADER	= "PWLDML";
		private string ERROR_MESSAGE_FORMAT ;
		#endregion
	} ;
}
