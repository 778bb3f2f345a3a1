using System;
using System.Collections.Generic;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
    #region DataUnitsType

    /// <summary>
    /// DataUnitsType object.
    /// </summary>
    public class DataUnitsType : IComparable
    {

        #region Private Member Variables

        DataUnitsEnum m_eDataUnitsType = DataUnitsEnum.Unknown;

        /// <summary>
        /// UnitGroups is filled once by the static constructor, and every conversion and unit list
        /// reads it.
        /// </summary>
        static UnitGroup[] UnitGroups = null;

        /// <summary>
        /// DEFAULTUNITS is the config section that holds one default unit per logging function,
        /// keyed by the function's enum name.
        /// </summary>
        static string DEFAULTUNITS = "DefaultUnits";

        /// <summary>
        /// The resource manager supplies the localised full names. Abbreviations are literals in
        /// GetDescription and are never localised.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager
            = new System.Resources.ResourceManager("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());

         #endregion
                 
        #region Construction

        /// <summary>
        /// Create an instance of the DataUnitsType class.
        /// </summary>
        public DataUnitsType(DataUnitsEnum eDataType)
        {
            m_eDataUnitsType = eDataType;
        }

        /// <summary>
        /// Create an instance of the DataUnitsType class.
        /// </summary>
        public DataUnitsType()
            : this(DataUnitsEnum.Unknown)
        {
        }

        #endregion
        
        #region Static Methods

        public static IEnumerable<UnitGroup> GetUnitGroups()
        {
            // Clone copies only the array, so callers cannot reorder or replace the shared groups.
            // The UnitGroup objects themselves are still shared.
            return (IEnumerable<UnitGroup>)(UnitGroups.Clone());
        }

        /// <summary>
        /// The static constructor fills UnitGroups before any static member runs, so the conversion
        /// methods never see a null table.
        /// </summary>
        static DataUnitsType()
        {
            BuildUnitGroups();
        }

        static void BuildUnitGroups()
        {
            List<UnitGroup> lst = new List<UnitGroup>(); 

            // Each factor is how many of that unit make one base unit. 1 l/s = 60 l/min = 3.6
            // m³/h. 1 l/s over a day of 86,400 s is 86,400 l, which is 0.0864 Ml, the MLD factor.
            lst.Add(new UnitGroup(DataUnitsEnum.LitresPerSecond, LoggingFunctionEnum.Flow, new UnitPair[] {
                new UnitPair(DataUnitsEnum.LitresPerMinute, 60),
                new UnitPair(DataUnitsEnum.LitresPerHour, 3600),
                new UnitPair(DataUnitsEnum.CubicMetresPerSecond, 0.001m),
                new UnitPair(DataUnitsEnum.CubicMetresPerHour, 3.6m),
                new UnitPair(DataUnitsEnum.UnitsMegaLitresPerDay, 0.0864m),
                new UnitPair(DataUnitsEnum.UnitsUSGallonsPerSecond, 0.264172052m),
                new UnitPair(DataUnitsEnum.UnitsUSGallonsPerMinute, 15.850323120m),
                new UnitPair(DataUnitsEnum.UnitsUSGallonsPerHour, 951.019387200m),
                new UnitPair(DataUnitsEnum.UnitsUSGallonsPerDay, 22824.465292800m),
                new UnitPair(DataUnitsEnum.UnitsUSMegaGallonsPerDay, 0.0228244652928m),
                new UnitPair(DataUnitsEnum.CubicFeetPerSecond, 0.0353146667m),
                new UnitPair(DataUnitsEnum.CubicFeetPerMinute, 2.11888m),
                new UnitPair(DataUnitsEnum.CubicFeetPerHour, 127.1328m),
                new UnitPair(DataUnitsEnum.CubicFeetPerDay, 3051.1872m)
            }));

            // This group mixes lengths with pressures because pressure is held as metres of head.
            // 10 m gives 980.584 mBar at 98.0584 mBar per metre. The Feet factor 32808399*1e-7 is
            // 3.2808399 ft per metre.
            List<UnitPair> UnitLength = new List<UnitPair>
            {
                new UnitPair(DataUnitsEnum.MilliMetres, 1000),
                new UnitPair(DataUnitsEnum.Feet, 32808399*1e-7m),
                new UnitPair(DataUnitsEnum.Inches, 393700787*1e-7m),
                new UnitPair(DataUnitsEnum.Centimetres, 100),
                new UnitPair(DataUnitsEnum.MilliBar, 98.0584m),
                new UnitPair(DataUnitsEnum.UnitsPoundsPerSquareInch, 1.4223m),
                new UnitPair(DataUnitsEnum.Bar, 980584*1e-7m),
                new UnitPair(DataUnitsEnum.Kilopascals, 9.804139432m),
                new UnitPair(DataUnitsEnum.Megapascals, 0.009804139432m),
            };
            // Height and Depth each get their own ToArray copy of the same pairs, so the two
            // groups share no array.
            lst.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Height, UnitLength.ToArray()));
            lst.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Depth, UnitLength.ToArray()));

            // Pressure takes a copy of the length list plus kg/cm². UnitLength itself is left
            // without kg/cm², so Height and Depth cannot convert to it.
            List<UnitPair> UnitLengthCommon = new List<UnitPair>(UnitLength);
            UnitLengthCommon.Add(new UnitPair(DataUnitsEnum.KilogramsPerCentimetreSquared, 0.099974399331m));
            lst.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Pressure, UnitLengthCommon.ToArray()));

            lst.Add(new UnitGroup(DataUnitsEnum.CubicMetres, LoggingFunctionEnum.Volume, new UnitPair[] {
                new UnitPair(DataUnitsEnum.Litres, 1000),
                new UnitPair(DataUnitsEnum.CubicFeet, 35.3146667m),
                new UnitPair(DataUnitsEnum.UnitsUSGallons, 264.172052m),
                new UnitPair(DataUnitsEnum.UnitsUSMegaGallons, 0.000264172052m)
            }));
            // Rainfall uses mm/h as its base. The mm/s factor is 1/3600, about 0.000277777778, and
            // 1 mm/h is 24 mm/day.
            UnitGroup groupRainfall = new UnitGroup(DataUnitsEnum.MilliMetresPerHour, LoggingFunctionEnum.Rainfall,
                new UnitPair(DataUnitsEnum.MilliMetresPerSecond, 0.000277777778m),
                new UnitPair(DataUnitsEnum.MilliMetresPerDay, 24),
                new UnitPair(DataUnitsEnum.InchesPerSecond, 0.000010936133m));
            lst.Add(groupRainfall);
            // Velocity uses m/s as its base. 1 m/s = 1000 mm/s = 3,600,000 mm/h = 86,400,000
            // mm/day. Several of these units also appear in Rainfall, so the group order above
            // matters.
            lst.Add(new UnitGroup(DataUnitsEnum.MetresPerSecond, LoggingFunctionEnum.Velocity, 
                new UnitPair(DataUnitsEnum.MilliMetresPerSecond, 1000),
                new UnitPair(DataUnitsEnum.MilliMetresPerHour, 1000m*60m*60m),
                new UnitPair(DataUnitsEnum.MilliMetresPerDay, 1000m*60m*60m*24m),
                new UnitPair(DataUnitsEnum.InchesPerSecond, 39.3700787m),
                new UnitPair(DataUnitsEnum.FeetPerSecond, 3.2808399m)));
            // Groups with no pairs can only convert a unit to itself. They are listed so that
            // UnitsFromDataType still offers their single unit for the logging function.
            lst.Add(new UnitGroup(DataUnitsEnum.Unitless, LoggingFunctionEnum.pH));
            lst.Add(new UnitGroup(DataUnitsEnum.Hazen, LoggingFunctionEnum.Colour));
            lst.Add(new UnitGroup(DataUnitsEnum.NTU, LoggingFunctionEnum.Turbidity));
            lst.Add(new UnitGroup(DataUnitsEnum.MilliGramsPerLitre, LoggingFunctionEnum.Chlorine));
            lst.Add(new UnitGroup(DataUnitsEnum.MilliGramsPerLitre, LoggingFunctionEnum.DissolvedOxygen));
            lst.Add(new UnitGroup(DataUnitsEnum.Volts, LoggingFunctionEnum.REDOX));
            lst.Add(new UnitGroup(DataUnitsEnum.MicroSiemens, LoggingFunctionEnum.Conductivity, 
                new UnitPair(DataUnitsEnum.MilliSiemens, 0.001m)));
            // Temperature offsets cannot be one multiplier, so each pair carries a forward and a
            // reverse function. 100 °C gives 100 * 9 / 5 + 32 = 212 °F, and the reverse takes 212
            // back to 100.
            lst.Add(new UnitGroup(DataUnitsEnum.DegreesCentigrade, LoggingFunctionEnum.Temperature,
                new UnitPair(DataUnitsEnum.DegreesFarenheit, p => p * 9.0m / 5.0m + 32.0m, p => (p - 32.0m) * 5.0m / 9.0m),
                new UnitPair(DataUnitsEnum.DegreesKelvin, p => p + 273.15m, p => p - 273.15m)));
            // 1 kWh = 1000 Wh = 1000 W × 3600 s = 3,600,000 J.
            lst.Add(new UnitGroup(DataUnitsEnum.KilowattHour, LoggingFunctionEnum.Energy, new UnitPair[] {
                new UnitPair(DataUnitsEnum.WattHour, 1000),
                new UnitPair(DataUnitsEnum.Joules, 1000m * 3600m), //  Watt second = Joule so 1000 watt hour *3600 seconds hour.
                new UnitPair(DataUnitsEnum.MegawattHour, 0.001m)
            }));
            // One watt is one joule per second, so W and J/s share the factor 1000 per kW.
            lst.Add(new UnitGroup(DataUnitsEnum.Kilowatt, LoggingFunctionEnum.Power, new UnitPair[] {
                new UnitPair(DataUnitsEnum.Watt, 1000),
                new UnitPair(DataUnitsEnum.JoulesPerSecond, 1000), //  Watt = Joule/Second
                new UnitPair(DataUnitsEnum.Megawatt, 0.001m)
            }));
            
            lst.Add(new UnitGroup(DataUnitsEnum.MilliJoulesPerCentimetreSquared, LoggingFunctionEnum.UVEnergy));
            lst.Add(new UnitGroup(DataUnitsEnum.MilliWattsPerCentimetreSquared, LoggingFunctionEnum.UVIntensity));

            // Conversion and unit listing read only this array. Any new group must be added to lst
            // before this line.
            UnitGroups = lst.ToArray();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the index number of this DataUnitsType object.
        /// </summary>
        public int Index
        {
            // This is the raw enum value, not a position in any convertable-units list. Use
            // GetPrimeLogdataUnitIndex for the list position.
            get { return (int)m_eDataUnitsType; }
        }

        /// <summary>
        /// Get or set the DataUnitsType enumeration value of this DataUnitsType object.
        /// </summary>
        public DataUnitsEnum DataUnitsEnum
        {
            get { return m_eDataUnitsType; }
            // The setter changes the instance in place, and ToString, Equals and CompareTo all
            // follow the new value.
            set { m_eDataUnitsType = value; }
        }

        #region Properties

        /// <summary>
        /// Get a long description of this DataUnitsType object.
        /// </summary>
        public string Description
        {
            // ToString(false) gives the localised full name.
            get { return ToString(false); }
        }

        /// <summary>
        /// Get a short description of this DataUnitsType object.
        /// </summary>
        public string ShortDescription
        {
            // ToString() gives the abbreviation, which is the form SetDefaultUnits stores.
            get { return ToString(); }
        }

        #endregion

        #endregion

        #region Public Methods

        #region Default Units

        /// <summary>
        /// Get the default flow units.
        /// </summary>
        /// <returns>DataUnitsEnum</returns>
        private static DataUnitsEnum GetDefaultFlowUnits() 
        {
            return DataUnitsEnum.LitresPerSecond;
        }

        /// <summary>
        /// Get the default pressure units.
        /// </summary>
        /// <returns>DataUnitsEnum</returns>
        private static DataUnitsEnum GetDefaultPressureUnits() 
        {
            return DataUnitsEnum.Metres;
        }
        
        /// <summary>
        /// Get the default level units.
        /// </summary>
        /// <returns>DataUnitsEnum</returns>
        private static DataUnitsEnum GetDefaultHeightUnits() 
        {
            return DataUnitsEnum.MilliMetres;
        }

        /// <summary>
        /// Get the default velocity units.
        /// </summary>
        /// <returns>DataUnitsEnum</returns>
        private static DataUnitsEnum  GetDefaultVelocityUnits()
        {
            return DataUnitsEnum.MetresPerSecond;
        }

        /// <summary>
        /// Get the default volume units.
        /// </summary>
        /// <returns>DataUnitsEnum</returns>
        private static DataUnitsEnum GetDefaultVolumeUnits()
        {
            return DataUnitsEnum.CubicMetres;
        }

        /// <summary>
        /// Get the default data units for the given logging function.
        /// </summary>
        /// <param name="a_enLoggingFunc">LoggingFunctionEnum</param>
        /// <param name="a_enDataUnits">Units used when no default is configured for the logging function.</param>
        /// <returns>DataUnitsEnum</returns>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum a_enLoggingFunc,
            DataUnitsEnum a_enDataUnits)
        {
                // The config file is read on every call, so a value stored by SetDefaultUnits is
                // seen straight away.
                ConfigFile objConfigUnits = new ConfigFile();
                DataUnitsEnum eDataUnits = DataUnitsEnum.Unknown;

                switch(a_enLoggingFunc)
                {
                    case LoggingFunctionEnum.Flow:
                        // If the config has no entry for a function, the hard-coded default is
                        // parsed instead. A stored string that Parse does not recognise throws
                        // LoggedDataException out of this method.
                        return Parse(objConfigUnits.GetString(DEFAULTUNITS, LoggingFunctionEnum.Flow.ToString(), GetDefaultFlowUnits().ToString()));
                        
                    case LoggingFunctionEnum.Pressure:
                        return Parse(objConfigUnits.GetString(DEFAULTUNITS, LoggingFunctionEnum.Pressure.ToString(), GetDefaultPressureUnits().ToString()));

                    case LoggingFunctionEnum.Height:
                        return Parse(objConfigUnits.GetString(DEFAULTUNITS, LoggingFunctionEnum.Height.ToString(), GetDefaultHeightUnits().ToString()));

                    case LoggingFunctionEnum.Velocity:
                        return Parse(objConfigUnits.GetString(DEFAULTUNITS, LoggingFunctionEnum.Velocity.ToString(), GetDefaultVelocityUnits().ToString()));

                    case LoggingFunctionEnum.Volume:
                        return Parse(objConfigUnits.GetString(DEFAULTUNITS, LoggingFunctionEnum.Volume.ToString(), GetDefaultVolumeUnits().ToString()));

                    // Only flow, pressure, height, velocity and volume have configurable defaults.
                    // Every other function returns the caller's units unchanged.
                    default:
                        
                        eDataUnits = a_enDataUnits;
                        break;
                }
                
                return eDataUnits;
        }

        /// <summary>
        /// Get the default data units for the given logging function.
        /// </summary>
        /// <param name="a_objLoggingFunction">LoggingFunction</param>
        /// <returns>DataUnitsEnum</returns>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunction a_objLoggingFunction)
        {
            LoggingFunctionEnum lfeType = a_objLoggingFunction.Type.LoggingFunctionEnum;
            // Cumulative functions are totals, so their defaults come from the Volume setting
            // whatever their own type is.
            if (a_objLoggingFunction.IsCumulative() == true) lfeType = LoggingFunctionEnum.Volume;
            return GetDefaultUnits(lfeType, a_objLoggingFunction.DataUnits);
        }
                
        /// <summary>
        /// Set the default data units for the given logging function.
        /// </summary>
        /// <param name="a_enLoggingFunc">LoggingFunctionEnum</param>
        /// <param name="a_objDataUnits">The new default units.</param>
        public static void SetDefaultUnits(LoggingFunctionEnum a_enLoggingFunc, 
            DataUnitsEnum a_objDataUnits)
        {
            ConfigFile objConfigUnits = new ConfigFile();
            // The fixed abbreviation is stored rather than the localised name, so Parse can read
            // it back under any UI language.
            objConfigUnits.SetString(DEFAULTUNITS, 
                                    a_enLoggingFunc.ToString(),
                                    DataUnitsType.GetDescription(a_objDataUnits, true));
        }
        #endregion

        /// <summary>
        /// Convert one unit of measurement into another.
        /// </summary>
        /// <param name="dReading">Reading to be converted.</param>
        /// <param name="eCurrentUnits">Current unit of measurement.</param>
        /// <param name="eNewUnits">Unit of measurement to convert to.</param>
        /// <returns>The given reading, converted to the given unit of measurement, or 1 if the conversion failed.</returns>
        public static double ConvertUnits(double dReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits)
        {
            try
            {
                // The cast to decimal throws OverflowException for NaN, infinity or values beyond
                // the decimal range. The catch below reports those the same way as an unknown unit
                // pair.
                return (double)ConvertUnits((decimal)dReading, eCurrentUnits, eNewUnits);
            }
            catch
            {
                // A failed conversion is reported as 1, not as the reading or NaN. Callers that
                // need to tell failure from a genuine 1 should use TryConvertUnits.
                return 1;
            }
        }

        /// <summary>
        /// Convert one unit of measurement into another.
        /// </summary>
        /// <param name="mReading">Reading to be converted.</param>
        /// <param name="eCurrentUnits">Current unit of measurement.</param>
        /// <param name="eNewUnits">Unit of measurement to convert to.</param>
        /// <returns>The given reading, converted to the given unit of measurement.</returns>
        public static decimal ConvertUnits(decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits)
        {
          //  If no value then don't do anything
            if (mReading == -9999.99m)
                return Convert.ToDecimal(LoggingFunction.NO_VALUE);

            UnitGroup group = null;

            // Equal units return the reading untouched, even for units that belong to no group.
            if (eCurrentUnits.Equals(eNewUnits)) return mReading;

            // The first group that holds both units wins, so the order of groups in
            // BuildUnitGroups decides the factors used. Metres to millimetres always goes through
            // the Height group, never Depth or Pressure. Millimetres per hour to millimetres per
            // second goes through Rainfall, because Rainfall is listed before Velocity.
            foreach (UnitGroup g in UnitGroups)
            {
                if (g.IsConvertable(eCurrentUnits) && g.IsConvertable(eNewUnits))
                {
                    group = g;
                    break;
                }
            }
            // A null group means no single group holds both units, for example litres to bar. Such
            // pairs always throw, and the double overloads turn that into 1 or false.
            if (group != null)
            {
                return group.ConvertUnits(mReading, eCurrentUnits, eNewUnits);
            }
            else throw new LoggedDataException("Unable to convert data units from " + new DataUnitsType(eCurrentUnits).ToString()
                + " to " + new DataUnitsType(eNewUnits).ToString());
        }

        /// <summary>
        /// Convert one unit of measurement into another.
        /// </summary>
        /// <param name="mReading">Reading to be converted.</param>
        /// <param name="eCurrentUnits">Current unit of measurement.</param>
        /// <param name="eNewUnits">Unit of measurement to convert to.</param>
        /// <param name="mResult">Result of conversion</param>
        /// <returns>true if the conversion was done successfully, false otherwise.</returns>
        public static bool TryConvertUnits(decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits, out decimal mResult)
        {
            try
            {
                mResult = ConvertUnits(mReading, eCurrentUnits, eNewUnits);
                return true;
            }
            catch
            {
                // On failure the out value is the reading unchanged, in its original units, so a
                // caller that ignores the return value sees unconverted data.
                mResult = mReading;
                return false;
            }
        }

        /// <summary>
        /// Convert one unit of measurement into another.
        /// </summary>
        /// <param name="dReading">Reading to be converted.</param>
        /// <param name="eCurrentUnits">Current unit of measurement.</param>
        /// <param name="eNewUnits">Unit of measurement to convert to.</param>
        /// <param name="mResult">Result of conversion</param>
        /// <returns>true if the conversion was done successfully, false otherwise.</returns>
        public static bool TryConvertUnits(double dReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits, out double mResult)
        {
            decimal mNewDataUnits = new decimal();

            // NaN, infinity and readings beyond the decimal range cannot be converted.
            try
            {
                mNewDataUnits = (decimal)dReading;
            }
            catch (OverflowException)
            {
                mResult = dReading;
                return false;
            }

            if (TryConvertUnits(mNewDataUnits, eCurrentUnits, eNewUnits, out mNewDataUnits) == true)
            {
                mResult = (double)mNewDataUnits;
                return true;
            }
            else
            {
                // mNewDataUnits here holds the unconverted reading passed back by the decimal
                // overload.
                mResult = (double)mNewDataUnits;
                return false;
            }
        }

        /// <summary>
        /// Get the units that this units type can be converted to.
        /// </summary>
        /// <returns>An array of DataUnits objects. This will contain the Units parameter.</returns>
        public DataUnitsType[] GetConvertableUnits()
        {
            // LoggingFunctionEnum.Unknown is passed here, so this overload lists only what a group
            // registered for Unknown would hold.
            return this.GetConvertableUnits(LoggingFunctionEnum.Unknown);
        }

        /// <summary>
        /// Get the units that this units type can be converted to.
        /// </summary>
        /// <param name="eLoggingFunction">The GraphType of the data that will be converted.</param>
        /// <returns>An array of DataUnits objects. This will contain the Units parameter.</returns>
        public DataUnitsType[] GetConvertableUnits(LoggingFunctionEnum eLoggingFunction)
        {
            return GetConvertableUnits(eLoggingFunction, this.m_eDataUnitsType);
        }

        /// <summary>
        /// Get the units that this units type can be converted to.
        /// </summary>
        /// <param name="eLoggingFunction">The type of the data that will be converted.</param>
        /// <param name="eDataUnitsType">The units that the data is stored in.</param>
        /// <returns>An array of DataUnits objects. This will contain the Units parameter.</returns>
        public static DataUnitsType[] GetConvertableUnits(LoggingFunctionEnum eLoggingFunction, DataUnitsEnum eDataUnitsType)
        {
            // The result depends only on the logging function, so every unit of one function gets
            // the same list.
            return UnitsFromDataType(eLoggingFunction);
        }

        /// <summary>
        /// Get the units that this units type can be converted to.
        /// </summary>
        /// <param name="eLoggingFunction">The type of the data that will be converted.</param>
        /// <returns>An array of DataUnits objects. This will contain the Units parameter.</returns>
        public static DataUnitsType[] UnitsFromDataType(LoggingFunctionEnum eLoggingFunction) 
        {
            List<DataUnitsType> lstUnits = new List<DataUnitsType>();

            foreach (UnitGroup grp in UnitGroups)
            {
                if (grp.DataType == eLoggingFunction)
                {
                    // The order returned by grp.Units.Keys becomes the order of the list. The
                    // fixed positions used by FindPrimeLogDataUnit and GetPrimeLogDefaultUnits
                    // depend on it.
                    foreach (DataUnitsEnum eUnits in grp.Units.Keys)
                    {
                        lstUnits.Add(new DataUnitsType(eUnits));
                    }
                    // Only the first group with a matching logging function is used. A function
                    // with no group gives an empty array, not null.
                    break;
                }
            }
            
            return lstUnits.ToArray();
        }

        /// <summary>
        /// Get a data units description.
        /// </summary>
        /// <param name="eDataUnits">The data units to get the description for.</param>
        /// <returns>The description for the unit.</returns>
        public static string GetDescription(DataUnitsEnum eDataUnits) 
        {
            return GetDescription(eDataUnits, true, false);
        }

        /// <summary>
        /// Get a data units description.
        /// </summary>
        /// <param name="eDataUnits">The data units to get the description for.</param>
        /// <param name="bAbreviation">If true, this method will return the variable abreviated form of the data units.</param>
        /// <returns>The description for the unit.</returns>
        public static string GetDescription(DataUnitsEnum eDataUnits, bool bAbreviation)
        {
            return GetDescription(eDataUnits, bAbreviation, false);
        }
                
        /// <summary>
        /// Get a data units description.
        /// </summary>
        /// <param name="eDataUnits">The data units to get the description for.</param>
        /// <param name="bAbreviation">If true, this method will return the variable abreviated form of the data units.</param>
        /// <param name="bEnglishValue">Get the English values of the descriptions.</param>
        /// <returns>The description for the unit.</returns>
        public static string GetDescription(DataUnitsEnum eDataUnits, bool bAbreviation, bool bEnglishValue)
        {
            string sResult = "";
            // A null culture makes ResourceManager use the current UI culture. InvariantCulture
            // gives the neutral resources.
            System.Globalization.CultureInfo culture = bEnglishValue ? System.Globalization.CultureInfo.InvariantCulture : null;
            switch (eDataUnits)
            {
                case DataUnitsEnum.LitresPerSecond:
                    sResult = (bAbreviation) ? "l/s" : resourceManager.GetString("srLitresPerSecond", culture);
                    break;
                case DataUnitsEnum.LitresPerHour:
                    sResult = (bAbreviation) ? "l/h" : resourceManager.GetString("srLitresPerHour", culture);
                    break;
                case DataUnitsEnum.CubicMetresPerSecond:
                    sResult = (bAbreviation) ? "m³/s" : resourceManager.GetString("srCubicMetresPerSecond", culture);
                    break;
                case DataUnitsEnum.CubicMetresPerHour:
                    sResult = (bAbreviation) ? "m³/h" : resourceManager.GetString("srCubicMetresPerHour", culture);
                    break;
                case DataUnitsEnum.Metres:
                    sResult = (bAbreviation) ? "m" : resourceManager.GetString("srMetres", culture);
                    break;
                case DataUnitsEnum.Bar:
                    sResult = (bAbreviation) ? "Bar" : resourceManager.GetString("srBar", culture);   
                    break;
                case DataUnitsEnum.MilliMetres:
                    sResult = (bAbreviation) ? "mm" : resourceManager.GetString("srMillimetres", culture);
                    break;
                case DataUnitsEnum.MilliBar:
                    sResult = (bAbreviation) ? "mBar" : resourceManager.GetString("srMilliBar", culture);
                    break;
                case DataUnitsEnum.CubicMetres:
                    sResult = (bAbreviation) ? "m³" : resourceManager.GetString("srCubicMetres", culture);
                    break;
                case DataUnitsEnum.Litres:
                    sResult = (bAbreviation) ? "litres" : resourceManager.GetString("srLitres", culture);
                    break;
                case DataUnitsEnum.MilliGramsPerLitre:
                    sResult = (bAbreviation) ? "mg/l" : resourceManager.GetString("srMilligramsPerLitre", culture);
                    break;
                case DataUnitsEnum.Hazen:
                    sResult = (bAbreviation) ? "Hazen" : resourceManager.GetString("srHazen", culture);
                    break;
                case DataUnitsEnum.NTU:
                    sResult = (bAbreviation) ? "NTU" : resourceManager.GetString("srNTU", culture);
                    break;
                case DataUnitsEnum.DegreesCentigrade:
                    sResult = (bAbreviation) ? "°C" : resourceManager.GetString("srDegreesCentigrade", culture);
                    break;
                case DataUnitsEnum.DegreesFarenheit:
                    sResult = (bAbreviation) ? "°F" : resourceManager.GetString("srDegreesFarenheit", culture);
                    break;
                case DataUnitsEnum.DegreesKelvin:
                    sResult = (bAbreviation) ? "°K" : resourceManager.GetString("srDegreesKelvin", culture);
                    break;
                case DataUnitsEnum.MilliMetresPerHour:
                    sResult = (bAbreviation) ? "mm/h" : resourceManager.GetString("srMillimetresPerHour", culture);
                    break;
                case DataUnitsEnum.MilliMetresPerDay:
                    sResult = (bAbreviation) ? "mm/day" : resourceManager.GetString("srMillimetresPerDay", culture);
                    break;
                case DataUnitsEnum.MicroSiemens:
                    sResult = (bAbreviation) ? "µS" : resourceManager.GetString("srMicroSeimens", culture);
                    break;
                case DataUnitsEnum.MilliSiemens:
                    sResult = (bAbreviation) ? "mS" : resourceManager.GetString("srMilliSeimens", culture);
                    break;
                case DataUnitsEnum.Volts:
                    sResult = (bAbreviation) ? "V" : resourceManager.GetString("srVolts", culture);
                    break;
                case DataUnitsEnum.Unitless:
                    // Unitless has an empty abbreviation, so Parse matches an empty string to
                    // Unitless in its first loop.
                    sResult = (bAbreviation) ? "" : resourceManager.GetString("srUnitless", culture);
                    break;
                case DataUnitsEnum.Centimetres:
                    sResult = (bAbreviation) ? "cm" : resourceManager.GetString("srCentimetres", culture);
                    break;
                case DataUnitsEnum.OnOff:
                    sResult = (bAbreviation) ? "On/Off" : resourceManager.GetString("srOnOff", culture);
                    break;
                case DataUnitsEnum.MilliAmps:
                    sResult = (bAbreviation) ? "mA" : resourceManager.GetString("srMilliAmps", culture);
                    break;
                case DataUnitsEnum.UnitsUSGallons:
                    sResult = (bAbreviation) ? "US gal" : resourceManager.GetString("srUSGallons", culture);
                    break;
                case DataUnitsEnum.UnitsUSMegaGallons:
                    sResult = (bAbreviation) ? "US Mgal" : resourceManager.GetString("srUSMegaGallons", culture);
                    break;
                case DataUnitsEnum.CubicFeet:
                    sResult = (bAbreviation) ? "ft³" : resourceManager.GetString("srCubicFeet", culture);
                    break;
                case DataUnitsEnum.CubicFeetPerDay:
                    sResult = (bAbreviation) ? "ft³/day" : resourceManager.GetString("srCubicFeetPerDay", culture);
                    break;
                case DataUnitsEnum.CubicFeetPerHour:
                    sResult = (bAbreviation) ? "ft³/h" : resourceManager.GetString("srCubicFeetPerHour", culture);
                    break;
                case DataUnitsEnum.CubicFeetPerMinute:
                    sResult = (bAbreviation) ? "ft³/m" : resourceManager.GetString("srCubicFeetPerMinute", culture);
                    break;
                case DataUnitsEnum.CubicFeetPerSecond:
                    sResult = (bAbreviation) ? "ft³/s" : resourceManager.GetString("srCubicFeetPerSecond", culture);
                    break;
                case DataUnitsEnum.UnitsUSGallonsPerDay:
                    sResult = (bAbreviation) ? "US gal/day" : resourceManager.GetString("srUSGallonsPerDay", culture);
                    break;
                case DataUnitsEnum.UnitsUSGallonsPerHour:
                    sResult = (bAbreviation) ? "US gal/h" : resourceManager.GetString("srUSGallonsPerHour", culture);
                    break;
                case DataUnitsEnum.UnitsUSGallonsPerMinute:
                    sResult = (bAbreviation) ? "US gal/m" : resourceManager.GetString("srUSGallonsPerMinute", culture);
                    break;
                case DataUnitsEnum.UnitsUSGallonsPerSecond:
                    sResult = (bAbreviation) ? "US gal/s" : resourceManager.GetString("srUSGallonsPerSecond", culture);
                    break;
                case DataUnitsEnum.UnitsUSMegaGallonsPerDay:
                    sResult = (bAbreviation) ? "US Mgal/day" : resourceManager.GetString("srUSMegaGallonsPerDay", culture);
                    break;
                case DataUnitsEnum.Feet:
                    sResult = (bAbreviation) ? "ft" : resourceManager.GetString("srFeet", culture);
                    break;
                case DataUnitsEnum.Inches:
                    sResult = (bAbreviation) ? "in" : resourceManager.GetString("srInches", culture);
                    break;
                case DataUnitsEnum.UnitsPoundsPerSquareInch:
                    sResult = (bAbreviation) ? "PSI" : resourceManager.GetString("srPoundsPerSquareInch", culture);
                    break;
                case DataUnitsEnum.MilliMetresPerSecond:
                    sResult = (bAbreviation) ? "mm/s" : resourceManager.GetString("srMillimetresPerSecond", culture);
                    break;
                case DataUnitsEnum.MetresPerSecond:
                    sResult = (bAbreviation) ? "m/s" : resourceManager.GetString("srMetresPerSecond", culture);
                    break;
                case DataUnitsEnum.FeetPerSecond:
                    sResult = (bAbreviation) ? "ft/s" : resourceManager.GetString("srFeetPerSecond", culture);
                    break;
                case DataUnitsEnum.InchesPerSecond:
                    sResult = (bAbreviation) ? "in/s" : resourceManager.GetString("srInchesPerSecond", culture);
                    break;
                case DataUnitsEnum.LitresPerMinute:
                    sResult = (bAbreviation) ? "l/m" : resourceManager.GetString("srLitresPerMinute", culture);
                    break;
                case DataUnitsEnum.UnitsMegaLitresPerDay:
                    sResult = (bAbreviation) ? "MLD" : resourceManager.GetString("srMegaLitresPerDay", culture);
                    break;
                case DataUnitsEnum.KilowattHour:
                    sResult = (bAbreviation) ? "kWh" : resourceManager.GetString("srKilowattHour", culture);
                    break;
                case DataUnitsEnum.Kilowatt:
                    sResult = (bAbreviation) ? "kW" : resourceManager.GetString("srKilowatt", culture);
                    break;
                case DataUnitsEnum.WattHour:
                    sResult = (bAbreviation) ? "Wh" : resourceManager.GetString("srWattHour", culture);
                    break;
                case DataUnitsEnum.Watt:
                    sResult = (bAbreviation) ? "W" : resourceManager.GetString("srWatt", culture);
                    break;
                case DataUnitsEnum.Joules:
                    sResult = (bAbreviation) ? "J" : resourceManager.GetString("srJoule", culture);
                    break;
                case DataUnitsEnum.JoulesPerSecond:
                    sResult = (bAbreviation) ? "J/s" : resourceManager.GetString("srJoulesPerSecond", culture);
                    break;
                case DataUnitsEnum.MilliWattsPerCentimetreSquared:
                    sResult = (bAbreviation) ? "mW/cm²" : resourceManager.GetString("srMilliWattsPerCentimetreSquared", culture);
                    break;
                case DataUnitsEnum.MilliJoulesPerCentimetreSquared:
                    sResult = (bAbreviation) ? "mJ/cm²" : resourceManager.GetString("srMilliJoulesPerCentimetreSquared", culture);
                    break;
                case DataUnitsEnum.KilogramsPerCentimetreSquared:
                    sResult = (bAbreviation) ? "kg/cm²" : resourceManager.GetString("srKilogramsPerCentimetreSquared", culture);
                    break;
                case DataUnitsEnum.Megawatt:
                    sResult = (bAbreviation) ? "MW" : resourceManager.GetString("srMegaWatt", culture);
                    break;
                case DataUnitsEnum.MegawattHour:
                    sResult = (bAbreviation) ? "MWh" : resourceManager.GetString("srMegaWattHour", culture);
                    break;
                case DataUnitsEnum.Kilopascals:
                    sResult = (bAbreviation) ? "kPa" : resourceManager.GetString("srKilopascals", culture);
                    break;
                case DataUnitsEnum.Megapascals:
                    sResult = (bAbreviation) ? "MPa" : resourceManager.GetString("srMegapascals", culture);
                    break;
                case DataUnitsEnum.None:
                    sResult = (bAbreviation) ? "None" : resourceManager.GetString("srNone", culture);
                    break;
                default:
                    sResult = (bAbreviation) ? "Unknown" : resourceManager.GetString("srUnknown");
                    break;
            }

            // A missing resource string gives null, and the enum name is returned instead, so
            // callers never get null.
            if (sResult == null)
            { //  Return the enumeration value
                sResult = eDataUnits.ToString();
            }

            return sResult;
        }

        /// <summary>
        /// Convert a string representation to a DataUnitsEnum object.
        /// </summary>
        /// <param name="strValue">A string.</param>
        /// <returns>DataUnitsEnum</returns>		
        public static DataUnitsEnum Parse(string strValue)
        {
            return Parse(strValue, false);
        }

        /// <summary>
        /// Convert a string representation to a DataUnitsEnum object.
        /// </summary>
        /// <param name="strValue">A string.</param>
        /// <param name="bAllowUnitless">Allow unitless.</param>
        /// <returns>DataUnitsEnum</returns>		
        public static DataUnitsEnum Parse(string strValue, bool bAllowUnitless)
        {
            DataUnitsEnum eResult = DataUnitsEnum.Unknown;
            DataUnitsEnum[] objValues = (DataUnitsEnum[])Enum.GetValues(typeof(DataUnitsEnum));
            
            // The loop walks every enum value from None up to, but not including, Unknown. It
            // relies on Unknown being numbered above every real unit, and on the values in between
            // being contiguous.
            for (DataUnitsEnum eValue = DataUnitsEnum.None; eValue < DataUnitsEnum.Unknown; eValue++)
            {
                DataUnitsType objDataUnits = new DataUnitsType(eValue);
                // Localised full names are compared too, so a name shown in the user's language
                // parses back to its unit.
                string sDescription = objDataUnits.ToString(false);
                string sShortDesc = objDataUnits.ToString(true);
                // strValue must not be null; ToUpper on null throws NullReferenceException. The
                // upper-casing follows the current culture.
                if (strValue.ToUpper().Equals(sShortDesc.ToUpper()))
                {
                    eResult = eValue;
                    break;
                }
                else if (strValue.ToUpper().Equals(sDescription.ToUpper()))
                {
                    eResult = eValue;
                    break;
                }
            }

            // This fallback takes spellings that are not current descriptions, such as enum names,
            // ASCII forms like M3/S, and alternative separators.
            if (eResult == DataUnitsEnum.Unknown)
            { //  Alternitive parsing methods
              //  With addition of RainfallGraphType to the DataUnitsType list
              //  this function needs to be able to parse more types.
                switch (strValue.ToUpper())
                {
                    case "LITRESPERSECOND" :
                    case "L/S" :
                    case "LITRES/SECOND" :
                        eResult = DataUnitsEnum.LitresPerSecond;
                        break;
                    case "L/H" :
                    case "LITRESPERHOUR" :
                    case "LITRES/HOUR" :
                        eResult = DataUnitsEnum.LitresPerHour;
                        break;
                    case "Mі/S" :
                    case "M^3/S" :
                    case "MЈ/S" :
                    case "M³/S" :
                    case "CUBICMETRESPERSECOND" :
                    case "M3/S" :
                        eResult = DataUnitsEnum.CubicMetresPerSecond;
                        break;
                    case "Mі/H" :
                    case "M^3/H" :
                    case "MЈ/H" :
                    case "M³/H" :
                    case "CUBICMETRESPERHOUR" :
                    case "M3/H" :
                        eResult = DataUnitsEnum.CubicMetresPerHour;
                        break;
                    case "M" :
                    case "METRES" :
                        eResult = DataUnitsEnum.Metres;
                        break;
                    case "BAR" :
                        eResult = DataUnitsEnum.Bar;
                        break;
                    case "MM" :
                    case "MILLIMETRES" :
                        eResult = DataUnitsEnum.MilliMetres;
                        break;
                    case "MBAR" :
                    case "MILLIBAR" :
                        eResult = DataUnitsEnum.MilliBar;
                        break;
                    case "M³" :
                    case "M^3" :
                    case "M3" :
                    case "Mі" :
                    case "MЈ" :
                    case "CUBICMETRES" :
                    case "CUBIC METRES" :
                        eResult = DataUnitsEnum.CubicMetres;
                        break;
                    case "LITRES" :
                        eResult = DataUnitsEnum.Litres;
                        break;
                    case "MG/L" :
                    case "MILLIGRAMSPERLITRE" :
                        eResult = DataUnitsEnum.MilliGramsPerLitre;
                        break;
                    case "HAZEN" :
                        eResult = DataUnitsEnum.Hazen;
                        break;
                    case "NTU" :
                        eResult = DataUnitsEnum.NTU;
                        break;
                    case "DEG.C" :
                    case "DEGREESCENTIGRADE" :
                    case "°C" :
                        eResult = DataUnitsEnum.DegreesCentigrade;
                        break;
                    case "DEG.F" :
                    case "DEGREESFARENHEIT" :
                    case "°F" :
                        eResult = DataUnitsEnum.DegreesFarenheit;
                        break;
                    case "DEG.K" :
                    case "DEGREESKELVIN" :
                    case "°K" :
                        eResult = DataUnitsEnum.DegreesKelvin;
                        break;
                    case "MM/H" :
                    case "MILLIMETRESPERHOUR" :
                    case "MM/HOUR" :
                        eResult = DataUnitsEnum.MilliMetresPerHour;
                        break;
                    case "MM/DAY" :
                    case "MILLIMETRESPERDAY" :
                        eResult = DataUnitsEnum.MilliMetresPerDay;
                        break;
                    case "µS" :
                    case "MICROSIEMENS" :
                        eResult = DataUnitsEnum.MicroSiemens;
                        break;
                    case "MS" :
                    case "MILLISIEMENS" :
                        eResult = DataUnitsEnum.MilliSiemens;
                        break;
                    case "V" :
                    case "VOLTS" :
                        eResult = DataUnitsEnum.Volts;
                        break;        
                    case "UNITLESS" :
                        eResult = DataUnitsEnum.Unitless;
                        break;
                    case "" :
                        eResult = (bAllowUnitless) ? DataUnitsEnum.Unitless : DataUnitsEnum.Unknown;
                        break;
                    case "CM" :
                    case "CENTIMETRES" :
                        eResult = DataUnitsEnum.Centimetres;
                        break;
                    case "ONOFF" :
                        eResult = DataUnitsEnum.OnOff;
                        break;
                    case "US GAL" :
                    case "UNITSUSGALLONS" :
                        eResult = DataUnitsEnum.UnitsUSGallons;
                        break;
                    case "US MGAL" :
                    case "UNITSUSMEGAGALLONS" :
                        eResult = DataUnitsEnum.UnitsUSMegaGallons;
                        break;
                    case "FT3" :
                    case "FTі" :
                    case "FT³" :
                    case "CUBICFEET" :
                    case "FT^3" :
                        eResult = DataUnitsEnum.CubicFeet;
                        break;
                     case "FT3/DAY" :
                    case "FT³/DAY" :
                    case "FT³/D" :
                    case "CUBICFEETPERDAY" :
                    case "FT3/D" :
                        eResult = DataUnitsEnum.CubicFeetPerDay;
                        break;
                     case "FT3/H" :
                    case "CUBICFEETPERHOUR" :
                    case "FT³/H" :
                        eResult = DataUnitsEnum.CubicFeetPerHour;
                        break;
                     case "FT3/M" :
                    case "CUBICFEETPERMINUTE" :
                    case "FT³/M" :
                        eResult = DataUnitsEnum.CubicFeetPerMinute;
                        break;
                     case "FT3/S" :
                    case "CUBICFEETPERSECOND" :
                    case "FT³/S" :
                        eResult = DataUnitsEnum.CubicFeetPerSecond;
                        break;
                    case "US GAL/DAY" :
                    case "UNITSUSGALLONSPERDAY" :
                    case "US GAL/D" :
                        eResult = DataUnitsEnum.UnitsUSGallonsPerDay;
                        break;
                    case "UNITSUSGALLONSPERHOUR" :
                    case "US GAL/H" :
                        eResult = DataUnitsEnum.UnitsUSGallonsPerHour;
                        break;
                    case "UNITSUSGALLONSPERMINUTE" :
                    case "US GAL/M" :
                        eResult = DataUnitsEnum.UnitsUSGallonsPerMinute;
                        break;
                    case "UNITSUSGALLONSPERSECOND" :
                    case "US GAL/S" :
                        eResult = DataUnitsEnum.UnitsUSGallonsPerSecond;
                        break;
                    case "US MGAL/DAY" :
                    case "UNITSUSMEGAGALLONSPERDAY" :
                    case "US MGAL/D" :
                        eResult = DataUnitsEnum.UnitsUSMegaGallonsPerDay;
                        break;
                    case "FEET" :
                    case "FT" :
                        eResult = DataUnitsEnum.Feet;
                        break;
                    case "INCHES" :
                    case "IN" :
                        eResult = DataUnitsEnum.Inches;
                        break;
                    case "UNITSPOUNDSPERSQUAREINCH" :
                    case "PSI" :
                        eResult = DataUnitsEnum.UnitsPoundsPerSquareInch;
                        break;
                    case "MILLIMETRESPERSECOND" :
                    case "MM/S" :
                        eResult = DataUnitsEnum.MilliMetresPerSecond;
                        break;
                    case "METRESPERSECOND" :
                    case "M/S" :
                        eResult = DataUnitsEnum.MetresPerSecond;
                        break;
                    case "FEETPERSECOND" :
                    case "FT/S" :
                        eResult = DataUnitsEnum.FeetPerSecond;
                        break;
                    case "INCHESPERSECOND" :
                    case "IN/S" :
                        eResult = DataUnitsEnum.InchesPerSecond;
                        break;
                    case "LITRESPERMINUTE" :
                    case "L/M" :
                        eResult = DataUnitsEnum.LitresPerMinute;
                        break;
                    case "MLD" :
                    case "UNITSMEGALITRESPERDAY" :
                    case "ML/D" :
                        eResult = DataUnitsEnum.UnitsMegaLitresPerDay;
                        break;
                    case "KWH" :
                    case "KW·H" :
                    case "KILOWATTHOUR" :
                        eResult = DataUnitsEnum.KilowattHour; 
                        break;
                    case "KW" :
                    case "KILOWATT" :
                        eResult = DataUnitsEnum.Kilowatt;
                        break;
                    case "NONE" :
                        eResult = DataUnitsEnum.None; 
                        break;
                    default : 
                        eResult = DataUnitsEnum.Unknown;
                        break;
                }
            }

            // Parse never returns Unknown. Any text that is not recognised throws, and the message
            // includes that text.
            if (eResult == DataUnitsEnum.Unknown)
                throw new LoggedDataException("Unknown data units (" + strValue + ")");

            return eResult;
        }

        /// <summary>
        /// Get a list of data units that can be converted to, for a given logging function type and units.
        /// </summary>
        /// <param name="eLoggingFunction">The logging function type to get the list of data units for.</param>
        /// <param name="bAbreviation">If true, get a list of abbreviations, otherwise get a list of full descriptions.</param>
        /// <returns>A string array.</returns>
        public static string[] GetConvertableUnitsDescriptionList(LoggingFunctionEnum eLoggingFunction, bool bAbreviation)
        {
            // The default units only fill the second argument of GetConvertableUnits, which lists
            // units by logging function alone.
            DataUnitsEnum eDefaultUnits = LoggingFunctionType.GetDefaultUnits(eLoggingFunction);
            DataUnitsType[] eConvertableUnits = GetConvertableUnits(eLoggingFunction, eDefaultUnits);
            string[] result = new string[eConvertableUnits.Length];
            // The strings come back in the same order as the convertable list, so an index chosen
            // in a list built from them matches FindPrimeLogDataUnit.
            for (int i = 0; i < eConvertableUnits.Length; i++) result[i] = eConvertableUnits[i].ToString(bAbreviation);
            return result;
        }

        /// <summary>
        /// This will get a DataUnitsType item in a list of items that can be converted to from unit provided.
        /// This is a convenience method for the PrimeLog DLL.
        /// </summary>
        /// <param name="eLoggingFunction">The logging function type to get the list of data units for.</param>
        /// <param name="a_intIndex">The index to get the unit for.</param>
        /// <returns>A DataUnitsType object.</returns>
        public static DataUnitsType FindPrimeLogDataUnit(LoggingFunctionEnum eLoggingFunction, int a_intIndex)
        {
            DataUnitsEnum eDefaultUnits = LoggingFunctionType.GetDefaultUnits(eLoggingFunction);
            DataUnitsType[] eConvertableUnits = GetConvertableUnits(eLoggingFunction, eDefaultUnits);
            // An empty list is not null, so an index outside the list throws
            // IndexOutOfRangeException rather than returning null.
            if (eConvertableUnits != null) return eConvertableUnits[a_intIndex];
            else return null;
        }

        /// <summary>
        /// This will get a DataUnitsType item representing the PrimeLog data units
        /// for a given PrimeLog function type. This type represents the base units
        /// used in data generated by PrimeLog.
        /// </summary>
        /// <param name="eLoggingFunction">The logging function type to get the list of data units for.</param>
        /// <returns>A DataUnitsType object.</returns>
        public static DataUnitsType GetPrimeLogBaseUnits(LoggingFunctionEnum eLoggingFunction)
        {
            // Volume is fixed to litres here, whatever the order of the volume list. Every other
            // function takes position 0 of its list.
            if (eLoggingFunction == LoggingFunctionEnum.Volume) return DataUnitsEnum.Litres;
            else return FindPrimeLogDataUnit(eLoggingFunction, 0);
        }

        /// <summary>
        /// This will get a DataUnitsType item representing the PrimeLog data units for the 
        /// current environment. If this is PrimeView, then the default is Litres,
        /// however for eSite this is the first item in the convertable units list.
        /// This allows PrimeLog to set the default data units for a generator compiled
        /// for either eSite or PrimeView.
        /// </summary>
        /// <param name="eLoggingFunction">The logging function type to get the list of data units for.</param>
        /// <returns>A DataUnitsType object.</returns>
        public static DataUnitsType GetPrimeLogDefaultUnits(LoggingFunctionEnum eLoggingFunction)
        {
            // Under IsADSVersion, flow, pressure and volume take fixed positions in the
            // convertable list rather than position 0. Reordering a group's units changes these
            // defaults.
            if (ADSUtilities.IsADSVersion())
            {
                switch (eLoggingFunction) 
                {
                    case LoggingFunctionEnum.Flow :
                    case LoggingFunctionEnum.Pressure :
                        return FindPrimeLogDataUnit(eLoggingFunction, 4);
                    case LoggingFunctionEnum.Volume :
                        return FindPrimeLogDataUnit(eLoggingFunction, 3);
                }
            }
            // Other functions, and all functions outside IsADSVersion, fall back to the base
            // units.
            return GetPrimeLogBaseUnits(eLoggingFunction);
        }

        /// <summary>
        /// This will get the index number of this units type with the context of a logging
        /// function. This allows PrimeLog to work with standard PrimeView / eSite units.
        /// </summary>
        /// <param name="eLoggingFunction">The logging function type to get the list of data units for.</param>
        /// <returns>An index number.</returns>
        public int GetPrimeLogdataUnitIndex(LoggingFunctionEnum eLoggingFunction)
        {
            DataUnitsType[] eConvertableUnits = this.GetConvertableUnits(eLoggingFunction);
            if (eConvertableUnits != null) 
                for (int i = 0; i < eConvertableUnits.Length; i++)
                    if (eConvertableUnits[i].DataUnitsEnum == this.DataUnitsEnum) return i;
            // 0 is returned both for the first unit and for a unit not in the list, so callers
            // cannot tell the two apart.
            return 0;
        }
        
        /// <summary>
        /// Routine to apply the conversion of PrimeLog data
        /// from current units to a different set.
        /// </summary>
        public static int ConvertPrimeLogDataUnits(ref double[] a_dblValue, int a_intValues,
            DataUnitsType a_intUnitFrom, DataUnitsType a_intUnitTo)
        {
            // Only the first a_intValues entries are converted, in place. The count must not
            // exceed the array length, or the loop throws IndexOutOfRangeException part way
            // through.
            for (int i = 0; i < a_intValues; i++)
            {
                // Each value goes through the double ConvertUnits, so any value that cannot be
                // converted is replaced by 1 rather than stopping the loop. Already converted
                // entries stay converted.
                a_dblValue[i] = DataUnitsType.ConvertUnits(
                    a_dblValue[i], (DataUnitsEnum)a_intUnitFrom, (DataUnitsEnum)a_intUnitTo);
            }
            return a_intValues;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Implicitly convert this to a DataUnitsEnum.
        /// </summary>
        public static implicit operator DataUnitsEnum(DataUnitsType value)
        { 
            // A null DataUnitsType throws NullReferenceException here when it is converted
            // implicitly.
            return value.m_eDataUnitsType;
        }

        /// <summary>
        /// Implicitly convert this from a DataUnitsType.
        /// </summary>
        public static implicit operator DataUnitsType(DataUnitsEnum value)
        { 
            // Each implicit conversion creates a new instance, so reference comparison between
            // converted values is always false. Use Equals instead.
            return new DataUnitsType(value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Get the short description for the given DataUnitsType object.
        /// </summary>
        /// <returns>The short description for the given DataUnitsType object.</returns>
        public override string ToString()
        {
            return ToString(true, false);
        }

        /// <summary>
        /// Get the description for the given DataUnitsType object.
        /// </summary>
        /// <param name="bAbreviation">True to get the shortened version, false to get a longer one.</param>
        /// <returns>The description for the given DataUnitsType object.</returns>
        public string ToString(bool bAbreviation)
        {
            return ToString(bAbreviation, false);
        }

        /// <summary>
        /// Get the description for the given DataUnitsType object.
        /// </summary>
        /// <param name="bAbreviation">True to get the shortened version, false to get a longer one.</param>
        /// <param name="bEnglishValue">Get the English value of the description.</param>
        /// <returns>The description for the given DataUnitsType object.</returns>
        public string ToString(bool bAbreviation, bool bEnglishValue)
        {
            return GetDescription(this.m_eDataUnitsType, bAbreviation, bEnglishValue);
        }

        /// <summary>
        /// Does the object equal the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DataUnitsType)
            {
                // Two instances are equal when their enum values match, even if they are different
                // objects.
                return (((DataUnitsType)obj).DataUnitsEnum.Equals(this.DataUnitsEnum));
            }
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Get the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Ordering follows the numeric enum value. Any object that is not a DataUnitsType compares
        /// as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DataUnitsType)
            {
                DataUnitsType that = (obj as DataUnitsType);
                if (this.DataUnitsEnum == that.DataUnitsEnum) return 0;
                // Returns 1 when this unit's enum value is higher, otherwise -1.
                if (this.DataUnitsEnum > that.DataUnitsEnum) return 1; else return -1;
            } else return 0;
        }
    }

    #endregion

}
