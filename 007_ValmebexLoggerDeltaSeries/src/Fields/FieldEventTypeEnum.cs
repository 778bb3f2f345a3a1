/*
 * Presents a one-byte field as EventDataBlockTypes. OriginalValue is settable here, writing the
 * byte through the FieldBase view of the field.
 */
using DalleRex.CommonData;
using Valmebex.Phocus.PhocusCore.Fields;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldEventTypeEnum : FieldUInt8
	{

		public new EventDataBlockTypes Value
		{
			get 
			{ 
				return (EventDataBlockTypes)base.Value; 
			}
			set 
			{ 
				base.Value = (byte)value; 
			}
		}

		public new EventDataBlockTypes OriginalValue
		{
			get 
			{ 
				return (EventDataBlockTypes)base.OriginalValue; 
			}
			set 
			{ 
				((FieldBase)this).OriginalValue = (byte)value; 
			}
		}
	}
}
