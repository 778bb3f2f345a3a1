/*
 * Keeps a fixed table of totaliser units. Each entry holds a numeric index, a data unit and the
 * logging functions it fits. Entries can be looked up by index or by data unit. The lookups hand
 * out the shared static list and its entries, while GetMetricUnits builds new instances of the
 * first two entries.
 */
using DalleRex.CommonData;
using System;
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    public class TotaliserUnits
    {
        public class TotaliserUnit
        {
            public Int32 Index { get; private set; }
            public DataUnitsType Unit { get; private set; }
            public IEnumerable<LoggingFunctionEnum> DataTypes { get; private set; }

            /// <summary>
            /// The constructor is internal, so code outside this assembly cannot add units and must
            /// use the table.
            /// </summary>
            internal TotaliserUnit(Int32 index, DataUnitsType dataunit, IEnumerable<LoggingFunctionEnum> dataTypes)
            {
                DataTypes = dataTypes;
                Index = index;
                Unit = dataunit;
            }

            public override string ToString()
            {
                return Unit.ToString();
            }

            /// <summary>
            /// Only the unit enum is compared; Index and DataTypes are ignored. A Liters unit with
            /// any index equals the table's Liters entry. Any other object, including null, gives
            /// false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if(obj is TotaliserUnit)
                {
                    return (obj as TotaliserUnit).Unit.DataUnitsEnum == Unit.DataUnitsEnum;
                }
                return false;
            }
        }


        /// <summary>
        /// The indexes skip 5 and 6, so those values find no entry.
        /// </summary>
        static List<TotaliserUnit> totaliserUnits = new List<TotaliserUnit>()
        {
            new TotaliserUnit(0, new DataUnitsType(DataUnitsEnum.CubicMeters), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }),
            new TotaliserUnit(1, new DataUnitsType(DataUnitsEnum.Liters), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }),
            new TotaliserUnit(2, new DataUnitsType(DataUnitsEnum.USGallons), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }),
            new TotaliserUnit(3, new DataUnitsType(DataUnitsEnum.hcf), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }),
            new TotaliserUnit(4, new DataUnitsType(DataUnitsEnum.Acre_Ft), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }),
            new TotaliserUnit(7, new DataUnitsType(DataUnitsEnum.DegreeCelcius), new[] { LoggingFunctionEnum.VELOCITY, LoggingFunctionEnum.AVERAGED_FLOW }),
            new TotaliserUnit(8, new DataUnitsType(DataUnitsEnum.PSI), new[] { LoggingFunctionEnum.VELOCITY, LoggingFunctionEnum.AVERAGED_FLOW }), 
            new TotaliserUnit(9, new DataUnitsType(DataUnitsEnum.Pressure_bar), new[] { LoggingFunctionEnum.VELOCITY, LoggingFunctionEnum.AVERAGED_FLOW }),
            new TotaliserUnit(10, new DataUnitsType(DataUnitsEnum.HpdL), new[] { LoggingFunctionEnum.VELOCITY, LoggingFunctionEnum.AVERAGED_FLOW }) 
        };

        /// <summary>
        /// This returns the static list itself, not a copy. Adding or removing items changes what
        /// later lookups find.
        /// </summary>
        public static List<TotaliserUnit> GetUnits()
        {
            return totaliserUnits;
        }


        /// <summary>
        /// List.Find returns null when nothing matches, for example for index 5.
        /// </summary>
        public static TotaliserUnit GetUnitFromIndex(int index)
        {
            return totaliserUnits.Find((unit) => { return unit.Index == index; });
        }


        /// <summary>
        /// This gives null for any unit not in the table, such as DegreeCelciusPerHour.
        /// </summary>
        public static TotaliserUnit GetUnitFromDataUnit(DataUnitsEnum dataUnit)
        {
            return totaliserUnits.Find((unit) => { return unit.Unit.DataUnitsEnum == dataUnit; });
        }

        /// <summary>
        /// Each call creates a new list with new instances. They equal the table's entries through
        /// Equals but are different references.
        /// </summary>
        public static List<TotaliserUnit> GetMetricUnits()
        {
            List<TotaliserUnit> metric = new List<TotaliserUnit>();
            metric.Add(new TotaliserUnit(0, new DataUnitsType(DataUnitsEnum.CubicMeters), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }));
            metric.Add(new TotaliserUnit(1, new DataUnitsType(DataUnitsEnum.Liters), new[] { LoggingFunctionEnum.ACCUMALATION, LoggingFunctionEnum.INSTANT_FLOW }));
            return metric;
        }
    }
}
