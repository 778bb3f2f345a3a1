using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	/// <summary>
	/// Byte field typed as EventDataBlockTypes.
	/// </summary>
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
			// This setter writes the current OriginalValue into Value and ignores the assigned
			// value.
			set 
			{ 
				base.Value = (byte)OriginalValue; 
			}
		}
	}
}
