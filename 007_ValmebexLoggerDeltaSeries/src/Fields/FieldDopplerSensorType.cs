/*
 * Exposes a one-byte field as SerialSensorTypes, casting in both directions.
 */
using System;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldDopplerSensorType : FieldUInt8
	{
		public new SerialSensorTypes Value
		{
			get { return (SerialSensorTypes)base.Value; }
			set { base.Value = (Byte)value; }
		}
	}
}
