/*
 * Converts a value between one unit and its group's base unit. It uses either a pair of supplied
 * delegates, or a single multiplier where FromBase multiplies and ToBase divides.
 */
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
    public class UnitPair
    {
        public DataUnitsEnum Unit { get; private set; }

        UnitConversionDelegate m_FromBase = null;
        UnitConversionDelegate m_ToBase = null;
        decimal m_Multiplier;

        /// <summary>
        /// This is the form for conversions that a single multiplier cannot express. Each delegate
        /// is checked on its own inside FromBase and ToBase.
        /// </summary>
        internal UnitPair(DataUnitsEnum unit, UnitConversionDelegate fromBase, UnitConversionDelegate toBase)
        {
            Unit = unit;
            m_ToBase = toBase;
            m_FromBase = fromBase;
        }

        /// <summary>
        /// The multiplier is units per base unit. With 1000, FromBase(2.5) gives 2500 and
        /// ToBase(2500) gives 2.5. A multiplier of 0 makes ToBase throw DivideByZeroException.
        /// </summary>
        public UnitPair(DataUnitsEnum unit, decimal multiplier)
        {
            Unit = unit;
            m_Multiplier = multiplier;
        }

        public decimal FromBase(decimal value)
        {
            if (m_FromBase != null)
                return m_FromBase(value);
            return value * m_Multiplier;
        }

        public decimal ToBase(decimal value)
        {
            if (m_ToBase != null)
                return m_ToBase(value);
            return value / m_Multiplier;
        }

    }
}
