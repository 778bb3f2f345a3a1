/*
 * Exposes a one-byte field as AnalogueSensorTypes, casting both ways through the base byte.
 */
namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldAnalogSensorType : FieldUInt8
	{
		public new AnalogueSensorTypes Value
		{
			get 
			{ 
				return (AnalogueSensorTypes)base.Value; 
			}
			set 
			{ 
				base.Value = (byte)value;
			}
		}				
	}
}
