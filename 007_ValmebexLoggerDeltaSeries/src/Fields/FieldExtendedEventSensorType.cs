/*
 * Exposes a one-byte field as ExtendedEventSensorType, casting to and from the stored byte. The
 * constructor adds nothing beyond the base.
 */
using System;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldExtendedEventSensorType : FieldUInt8
	{
		public new Valmebex.Logger.DeltaSeries.ExtendedEventSensorType Value
		{
			get { return (Valmebex.Logger.DeltaSeries.ExtendedEventSensorType)base.Value; }
			set { base.Value = (Byte)value; }
		}

	    public FieldExtendedEventSensorType()
	        : base()
	    {
	    }	
	}
}
