/*
 * Groups the units that measure one logging quantity around a base unit. It converts readings by
 * going through that base: the source pair's ToBase runs first, then the destination pair's
 * FromBase. The base unit is stored with multiplier 1.
 */
using System;
using System.Collections.Generic;

using Valmebex.Utilities;

namespace DalleRex.CommonData
{
    public class UnitGroup
    {
        public DataUnitsEnum BaseUnit { get; private set; }
        public LoggingFunctionEnum DataType { get; private set; }
        public Dictionary<DataUnitsEnum, UnitPair> Units { get; private set; }
        UnitGroup m_Parent = null;

        /// <summary>
        /// A later pair whose unit is already present is ignored, so a pair given for the base unit
        /// cannot replace its factor of 1.
        /// </summary>
        internal UnitGroup(DataUnitsEnum baseUnit, LoggingFunctionEnum dataType, params UnitPair[] unitsPairs)
        {
            BaseUnit = baseUnit;
            DataType = dataType;
            Units = new Dictionary<DataUnitsEnum, UnitPair>();
            Units.Add(BaseUnit, new UnitPair(baseUnit, 1));
            foreach (UnitPair unit in unitsPairs)
            {
                if (!Units.ContainsKey(unit.Unit))
                    Units.Add(unit.Unit, unit);
            }
        }

        public bool IsConvertable(DataUnitsEnum unit)
        {
            return Units.ContainsKey(unit) || BaseUnit == unit;
        }

        /// <summary>
        /// For example, with a pair of multiplier 1000, converting 2500 from that unit to the base
        /// gives 2500 / 1000 = 2.5, and then 2.5 × 1 = 2.5. A plain Exception is thrown when either
        /// unit is outside the group.
        /// </summary>
        public decimal ConvertUnits(decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits)
        {
            if (IsConvertable(eCurrentUnits) && IsConvertable(eNewUnits))
            {
                decimal value = mReading;

                UnitPair src = Units.ContainsKey(eCurrentUnits) ? Units[eCurrentUnits] : Units[BaseUnit];
                UnitPair dest = Units.ContainsKey(eNewUnits) ? Units[eNewUnits] : Units[BaseUnit];
                if (Units.ContainsKey(eNewUnits))
                    dest = Units[eNewUnits];

                return dest.FromBase(src.ToBase(value));
            }
            throw new Exception("Unit group does not contain source or destination units.");
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", DataType.ToString(), BaseUnit.ToString());
        }
    }
}
