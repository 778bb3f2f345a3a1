/*
 * Presents a one-byte field as DataUnitsEnum. The value constructor sets and accepts its unit, so
 * the field starts without a pending change.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldUnits : FieldUInt8
	{

		public FieldUnits()
		{		
		}

		public FieldUnits(DataUnitsEnum value)
			: this()
		{		
			Value = value;
			AcceptChanges();
		}

		public new DataUnitsEnum Value
		{
			get
			{
				return (DataUnitsEnum)base.Value;
			}
			set
			{
				base.Value = (byte)value;
			}
		}

		public new DataUnitsEnum OriginalValue
		{
			get
			{
				return (DataUnitsEnum)base.OriginalValue;
			}
		}
	}
}
