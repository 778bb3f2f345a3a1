/*
 * Defines the fixed set of pulse calibration units a digital channel can use. Each unit pairs the
 * stored data unit with the unit that one pulse stands for, a logging function and a logging rate.
 * The constructor is private, so the only instances are the static ones below. Convert and Inverse
 * pass a value through an optional delegate, or return it unchanged when none is set.
 */
using DalleRex.CommonData;
using System;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    public class CalibrationUnit
    {
        public string DisplayName { get; private set; }
        public DataUnitsEnum DataUnit { get; private set; }
        public LoggingFunctionEnum DataType { get; private set; }
        public RateLoggingEnum RateOfLogging { get; private set; }
        /// <summary>
        /// DisplayName is built from this unit, not from DataUnit, so the DegreeCelcius and
        /// DegreeCelciusPerHour entries get the same per-pulse text.
        /// </summary>
        public DataUnitsEnum PerPulseUnits { get; private set; }

        /// <summary>
        /// When this is null, Convert returns its input as is. m_Inversion plays the same role for
        /// Inverse.
        /// </summary>
        Func<decimal, decimal> m_Conversion = null;
        Func<decimal, decimal> m_Inversion = null;

        /// <summary>
        /// This field must stay above AvaliableUnits, because static initializers run in the order
        /// they are written. If it moved below, the array's first slot would be null.
        /// </summary>
        static public CalibrationUnit LitresPerPulseForFlow = new CalibrationUnit(DataUnitsEnum.Liters, DataUnitsEnum.Liters, LoggingFunctionEnum.INSTANT_FLOW, RateLoggingEnum.UnitsPerSecond);

        /// <summary>
        /// The first slot is the same instance as LitresPerPulseForFlow. The Liters accumulation
        /// entry has the same per-pulse unit, so both show the same DisplayName.
        /// </summary>
        public static CalibrationUnit[] AvaliableUnits = new CalibrationUnit[]
            {
                LitresPerPulseForFlow,
                new CalibrationUnit(DataUnitsEnum.Liters, DataUnitsEnum.Liters, LoggingFunctionEnum.ACCUMALATION, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.CubicMeters, DataUnitsEnum.CubicMeters, LoggingFunctionEnum.ACCUMALATION, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.Pressure_bar, DataUnitsEnum.Pressure_bar, LoggingFunctionEnum.VELOCITY, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.DegreeCelcius, DataUnitsEnum.DegreeCelcius, LoggingFunctionEnum.VELOCITY, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.PSI, DataUnitsEnum.PSI, LoggingFunctionEnum.VELOCITY, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.HpdL, DataUnitsEnum.HpdL, LoggingFunctionEnum.VELOCITY, RateLoggingEnum.Cumulative),
                new CalibrationUnit(DataUnitsEnum.Tax, DataUnitsEnum.Pressure_bar, LoggingFunctionEnum.AVERAGED_FLOW, RateLoggingEnum.UnitsPerSecond),
                new CalibrationUnit(DataUnitsEnum.DegreeCelciusPerHour, DataUnitsEnum.DegreeCelcius, LoggingFunctionEnum.AVERAGED_FLOW, RateLoggingEnum.UnitsPerHour),
                new CalibrationUnit(DataUnitsEnum.PSIPerHour, DataUnitsEnum.PSI, LoggingFunctionEnum.AVERAGED_FLOW, RateLoggingEnum.UnitsPerHour),
                new CalibrationUnit(DataUnitsEnum.HpdLPerHour, DataUnitsEnum.HpdL, LoggingFunctionEnum.AVERAGED_FLOW, RateLoggingEnum.UnitsPerHour),
                new CalibrationUnit(DataUnitsEnum.PPT, DataUnitsEnum.Pulses, LoggingFunctionEnum.Analogue, RateLoggingEnum.UnitsPerSecond)
            };

        /// <summary>
        /// The per-pulse unit is the second argument, ahead of the logging function and the rate.
        /// </summary>
        CalibrationUnit(DataUnitsEnum dataUnit, DataUnitsEnum perPulseUnit, LoggingFunctionEnum dataType, RateLoggingEnum rateOfLogging, Func<decimal, decimal> conversion = null, Func<decimal, decimal> inversion = null)
        {
            DataUnit = dataUnit;
            DataType = dataType;
            RateOfLogging = rateOfLogging;
            PerPulseUnits = perPulseUnit;
            // The resource format string receives the per-pulse unit's description as its only
            // argument.
            DisplayName = String.Format(Resources.String_DigitalChanSetup_PerPulse, new DataUnitsType(perPulseUnit).Description);
        }

        /// <summary>
        /// With no conversion set, Convert(2.5m) returns 2.5m.
        /// </summary>
        public decimal Convert(decimal value)
        {
            if (m_Conversion != null)
                return m_Conversion.Invoke(value);
            else
                return value;
        }

        /// <summary>
        /// This mirrors Convert. With no inversion set, the value comes back unchanged.
        /// </summary>
        public decimal Inverse(decimal value)
        {
            if (m_Inversion != null)
                return m_Inversion.Invoke(value);
            else
                return value;
        }


    }
}
