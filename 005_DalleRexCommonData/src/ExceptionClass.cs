/*
 * Defines two exceptions and a wrapper that turns a LoggingFunctionEnum value into display text,
 * parses text back into a value, and picks a default measurement unit for it.
 * LDNoDataFoundException builds its message as site, then error text, then function description,
 * so ("SiteA", "Flow", "no data") gives "SiteA no data Flow". Parse rests on ParseNoException,
 * which compares input against both forms produced by ToString(bool), so the English names and the
 * localized resource strings make up the parse vocabulary. Implicit conversions let the wrapper
 * and the bare enum stand in for each other, and Parse reports failure through
 * LoggedDataException.
 */
using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Summary description for LoggedDataException.
    /// </summary>
    public class LoggedDataException : System.ApplicationException
    {
        /// <summary>
        /// LoggedDataException
        /// </summary>
        /// <param name="strMessage"></param>
        public LoggedDataException(string strMessage)
            : base(strMessage)
        {
        }

        /// <summary>
        /// LoggedDataException
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="innerException"></param>
        public LoggedDataException(string strMessage, System.Exception innerException)
            : base(strMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Summary description for LDNoDataFoundException.
    /// </summary>
    public class LDNoDataFoundException : System.ApplicationException
    {
        /// <summary>
        /// LDNoDataFoundException
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strLoggingFunctionDesc"></param>
        /// <param name="strErrorMessage"></param>
        public LDNoDataFoundException(string strSiteName, string strLoggingFunctionDesc, string strErrorMessage)
            : base(string.Format("{0} {1} {2}", strSiteName, strErrorMessage, strLoggingFunctionDesc))
        {
        }

        /// <summary>
        /// LDNoDataFoundException
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strLoggingFunctionDesc"></param>
        /// <param name="strErrorMessage"></param>
        /// <param name="innerException"></param>
        public LDNoDataFoundException(string strSiteName, string strLoggingFunctionDesc, string strErrorMessage,
                                      System.Exception innerException)
            : base(string.Format("{0} {1} {2}", strSiteName, strErrorMessage, strLoggingFunctionDesc), innerException)
        {
        }
    }

    /// <summary>
    /// Summary description for LoggingFunctionType.
    /// </summary>
    public class LoggingFunctionType
    {
        /// <summary>
        /// One resource manager is shared by every instance and by the static methods. It reads the
        /// Language resources embedded in this assembly, and GetString(name) picks the string for
        /// the thread's current UI culture, so the localized text follows that culture rather than
        /// CurrentCulture.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("DalleRex.CommonData.Language",
                                                 System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// Starts as Unknown, but both constructors overwrite it; the parameterless one passes
        /// Unknown explicitly.
        /// </summary>
        private LoggingFunctionEnum m_eLoggingFunction = LoggingFunctionEnum.Unknown;

        /// <summary>
        /// LoggingFunctionType
        /// </summary>
        /// <param name="value"></param>
        public LoggingFunctionType(LoggingFunctionEnum value)
        {
            m_eLoggingFunction = value;
        }

        /// <summary>
        /// LoggingFunctionType
        /// </summary>
        public LoggingFunctionType()
            : this(LoggingFunctionEnum.Unknown)
        {
        }

        /// <summary>
        /// LoggingFunction
        /// </summary>
        public LoggingFunctionEnum LoggingFunctionEnum
        {
            get { return m_eLoggingFunction; }
            // The setter retargets this wrapper in place, and the conversion to the enum reads
            // this field at call time, so it sees the new value.
            set { m_eLoggingFunction = value; }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            // Same as ToString(), so this gives the localized text, not the English name.
            get { return ToString(); }
        }

        #region ToString

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Defaults to the localized text; ToString(true) gives the fixed English names
            // instead.
            return ToString(false);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="bEnglishValue"></param>
        /// <returns></returns>
        public string ToString(bool bEnglishValue)
        {
            string sRes;
            // The thread's culture is captured here and put back in the finally block, so the
            // thread leaves with the culture it had on entry even if a resource lookup throws.
            System.Globalization.CultureInfo savedCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Each listed value maps to a fixed English name or to a resource key such as
                // srFlow. The English names do not always match the enum identifiers: pH gives
                // "PH" and DissolvedOxygen gives "Dissolved Oxygen".
                switch (m_eLoggingFunction)
                {
                    case LoggingFunctionEnum.None:
                        sRes = bEnglishValue ? "None" : resourceManager.GetString("srNone");
                        break;
                    case LoggingFunctionEnum.Flow:
                        sRes = bEnglishValue ? "Flow" : resourceManager.GetString("srFlow");
                        break;
                    case LoggingFunctionEnum.Pressure:
                        sRes = bEnglishValue ? "Pressure" : resourceManager.GetString("srPressure");
                        break;
                    case LoggingFunctionEnum.Depth:
                        sRes = bEnglishValue ? "Depth" : resourceManager.GetString("srDepth");
                        break;
                    case LoggingFunctionEnum.Volume:
                        sRes = bEnglishValue ? "Volume" : resourceManager.GetString("srVolume");
                        break;
                    case LoggingFunctionEnum.Chlorine:
                        sRes = bEnglishValue ? "Chlorine" : resourceManager.GetString("srChlorine");
                        break;
                    case LoggingFunctionEnum.Colour:
                        sRes = bEnglishValue ? "Colour" : resourceManager.GetString("srColour");
                        break;
                    case LoggingFunctionEnum.Turbidity:
                        sRes = bEnglishValue ? "Turbidity" : resourceManager.GetString("srTurbidity");
                        break;
                    case LoggingFunctionEnum.Temperature:
                        sRes = bEnglishValue ? "Temperature" : resourceManager.GetString("srTemperature");
                        break;
                    case LoggingFunctionEnum.Rainfall:
                        sRes = bEnglishValue ? "Rainfall" : resourceManager.GetString("srRainfall");
                        break;
                    case LoggingFunctionEnum.REDOX:
                        sRes = bEnglishValue ? "REDOX" : resourceManager.GetString("srREDOX");
                        break;
                    case LoggingFunctionEnum.pH:
                        sRes = bEnglishValue ? "PH" : resourceManager.GetString("srPH");
                        break;
                    case LoggingFunctionEnum.DissolvedOxygen:
                        sRes = bEnglishValue ? "Dissolved Oxygen" : resourceManager.GetString("srDissolvedOxygen");
                        break;
                    case LoggingFunctionEnum.Conductivity:
                        sRes = bEnglishValue ? "Conductivity" : resourceManager.GetString("srConductivity");
                        break;
                    case LoggingFunctionEnum.Height:
                        sRes = bEnglishValue ? "Height" : resourceManager.GetString("srHeight");
                        break;
                    case LoggingFunctionEnum.ChangeOfState:
                        sRes = bEnglishValue ? "Change Of State" : resourceManager.GetString("srChangeOfState");
                        break;
                    case LoggingFunctionEnum.Velocity:
                        sRes = bEnglishValue ? "Velocity" : resourceManager.GetString("srVelocity");
                        break;
                    case LoggingFunctionEnum.Power:
                        sRes = bEnglishValue ? "Power" : resourceManager.GetString("srPower");
                        break;
                    case LoggingFunctionEnum.Energy:
                        sRes = bEnglishValue ? "Energy" : resourceManager.GetString("srEnergy");
                        break;
                    case LoggingFunctionEnum.UVEnergy:
                        sRes = bEnglishValue ? "UV Energy" : resourceManager.GetString("srUVEnergy");
                        break;
                    case LoggingFunctionEnum.UVIntensity:
                        sRes = bEnglishValue ? "UV Intensity" : resourceManager.GetString("srUVIntensity");
                        break;
                    // Unknown and any value without its own case all read as "Unknown", so such
                    // values cannot be told apart by their text.
                    default:
                        sRes = bEnglishValue ? "Unknown" : resourceManager.GetString("srUnknown");
                        break;
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = savedCulture;
            }
            return sRes;
        }

        #endregion ToString

        /// <summary>
        /// ParseNoException
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static LoggingFunctionEnum ParseNoException(string value)
        {
            // Unknown doubles as the not-found result, and Parse treats it as failure.
            LoggingFunctionEnum res = LoggingFunctionEnum.Unknown;
            // Matching ignores case by upper-casing both sides with the current culture, so "flow"
            // becomes "FLOW" and matches "Flow". A null value throws NullReferenceException here.
            string stringToCompate = value.ToUpper();
            // Enum.GetValues yields values sorted by their underlying number, so when two values
            // share a text the first in that order wins. Each candidate is wrapped so that both
            // its English and localized names can be produced.
            foreach (LoggingFunctionEnum enm in Enum.GetValues(typeof(LoggingFunctionEnum)))
            {
                LoggingFunctionType LoggingInst = new LoggingFunctionType(enm);
                // Either form matches: "Dissolved Oxygen" and "dissolved oxygen" both return
                // DissolvedOxygen, "ph" returns pH, and the localized text under the current UI
                // culture works as well.
                if (LoggingInst.ToString(true).ToUpper() == stringToCompate ||
                    LoggingInst.ToString(false).ToUpper() == stringToCompate)
                    return (LoggingFunctionEnum)LoggingInst;
            }
            return res;
        }

        /// <summary>
        /// Parse
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static LoggingFunctionEnum Parse(string value)
        {
            LoggingFunctionEnum lfe = ParseNoException(value);
            // Because Unknown is also the not-found marker, parsing the text "Unknown" throws just
            // as unrecognised text does.
            if (lfe == LoggingFunctionEnum.Unknown)
            {
                // The message is the localized srUnknownLoggingFunction text followed by the input
                // in parentheses; for input "Flw" it ends in "(Flw)".
                throw new LoggedDataException(string.Format("{0} ({1})", resourceManager.GetString("srUnknownLoggingFunction"), value));
            }
            return lfe;
        }

        #region Conversion operators

        /// <summary>
        /// LoggingFunctionEnum
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator LoggingFunctionEnum(LoggingFunctionType value)
        {
            // Lets a wrapper be used where the enum is expected. A null wrapper throws
            // NullReferenceException here rather than producing a default.
            return value.m_eLoggingFunction;
        }

        /// <summary>
        /// LoggingFunctionType
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator LoggingFunctionType(LoggingFunctionEnum value)
        {
            // Each conversion from the enum allocates a new wrapper, so two converted copies are
            // distinct objects; Equals still treats them as equal by value.
            return new LoggingFunctionType(value);
        }

        #endregion Conversion operators

        /// <summary>
        /// GetDefaultUnits
        /// </summary>
        /// <returns></returns>
        public DataUnitsEnum GetDefaultUnits()
        {
            // Delegates to the static overload, so unit groups are checked before the built-in
            // table.
            return GetDefaultUnits(m_eLoggingFunction);
        }

        #region Default units ***

        /// <summary>
        /// GetDefaultUnits
        /// </summary>
        /// <param name="eLoggingFunction"></param>
        /// <returns></returns>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum eLoggingFunction)
        {
            // Unit groups from DataUnitsType take precedence. The first group whose DataType
            // equals the function returns its BaseUnit, and the switch below is skipped.
            foreach (UnitGroup ug in DataUnitsType.GetUnitGroups())
                if (ug.DataType == eLoggingFunction) return ug.BaseUnit;
            // This is the fallback when no group matched. Values without a case, such as UVEnergy
            // and UVIntensity, return DataUnitsEnum.Unknown instead of throwing.
            DataUnitsEnum res = DataUnitsEnum.Unknown;
            // Pressure and Depth both default to Metres, and Chlorine and DissolvedOxygen both
            // default to MilliGramsPerLitre, so the unit alone does not identify the function.
            switch (eLoggingFunction)
            {
                case LoggingFunctionEnum.None:
                    res = DataUnitsEnum.None;
                    break;
                case LoggingFunctionEnum.Flow:
                    res = DataUnitsEnum.LitresPerSecond;
                    break;
                case LoggingFunctionEnum.Pressure:
                    res = DataUnitsEnum.Metres;
                    break;
                case LoggingFunctionEnum.Depth:
                    res = DataUnitsEnum.Metres;
                    break;
                case LoggingFunctionEnum.Volume:
                    res = DataUnitsEnum.CubicMetres;
                    break;
                case LoggingFunctionEnum.Chlorine:
                    res = DataUnitsEnum.MilliGramsPerLitre;
                    break;
                case LoggingFunctionEnum.Colour:
                    res = DataUnitsEnum.Hazen;
                    break;
                case LoggingFunctionEnum.Turbidity:
                    res = DataUnitsEnum.NTU;
                    break;
                case LoggingFunctionEnum.Temperature:
                    res = DataUnitsEnum.DegreesCentigrade;
                    break;
                case LoggingFunctionEnum.Rainfall:
                    res = DataUnitsEnum.MilliMetresPerDay;
                    break;
                case LoggingFunctionEnum.REDOX:
                    res = DataUnitsEnum.Volts;
                    break;
                case LoggingFunctionEnum.pH:
                    res = DataUnitsEnum.Unitless;
                    break;
                case LoggingFunctionEnum.DissolvedOxygen:
                    res = DataUnitsEnum.MilliGramsPerLitre;
                    break;
                case LoggingFunctionEnum.Conductivity:
                    res = DataUnitsEnum.MicroSiemens;
                    break;
                case LoggingFunctionEnum.Height:
                    res = DataUnitsEnum.MilliMetres;
                    break;
                case LoggingFunctionEnum.ChangeOfState:
                    res = DataUnitsEnum.OnOff;
                    break;
                case LoggingFunctionEnum.Velocity:
                    res = DataUnitsEnum.MetresPerSecond;
                    break;
                case LoggingFunctionEnum.Energy:
                    res = DataUnitsEnum.KilowattHour;
                    break;
                case LoggingFunctionEnum.Power:
                    res = DataUnitsEnum.Kilowatt;
                    break;
                case LoggingFunctionEnum.Unknown:
                    // Only Unknown throws here, and only when no unit group claims it. The
                    // exception is a plain Exception rather than LoggedDataException, so callers
                    // catching only the latter will not see it.
                    throw new Exception("Unknown logging function");
            }
            return res;
        }

        #endregion Default units ***

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two wrappers are equal when their enum values match. For anything else the
            // comparison falls back to object reference equality, so comparing with a boxed
            // LoggingFunctionEnum returns false even when the values are the same.
            if (obj == null) return false;
            if (obj is LoggingFunctionType)
                return this.LoggingFunctionEnum == (obj as LoggingFunctionType).LoggingFunctionEnum;
            else
                return base.Equals(obj);
        }
    }
}
