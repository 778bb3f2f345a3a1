/*
 * Holds a totaliser unit looked up by index through TotaliserUnits.GetUnitFromIndex. It is written
 * as the unit's index and parsed from a decimal index.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

using Valmebex.Logger.DeltaSeries.Additions;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldTotaliserUnits : Field<TotaliserUnits.TotaliserUnit>
	{
        public FieldTotaliserUnits(int index)
            : base()
        {
            Value = TotaliserUnits.GetUnitFromIndex(index);
			AcceptChanges();
        }

        protected override string OnToString()
        {
			// A missing unit is written as an empty string.
			if (Value == null)
				return string.Empty;
			return Value.Index.ToString();
        }

        protected override bool OnParse(string strField)
        {
            int i = 0;
            if (Int32.TryParse(strField, out i))
            {
                TotaliserUnits.TotaliserUnit unit = TotaliserUnits.GetUnitFromIndex(i);
                // An index that has no unit returns false and keeps the current value.
                if (unit != null)
                {
                    Value = unit;
                    return true;
                }
            }
            return false;
        }
    }
}
