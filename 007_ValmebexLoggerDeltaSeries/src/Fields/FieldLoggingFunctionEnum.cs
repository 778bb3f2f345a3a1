/*
 * Presents a one-byte field as a LoggingFunctionEnum. The second constructor sets a starting value
 * but does not accept it.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldLoggingFunctionEnum : FieldUInt8
	{

		public new LoggingFunctionEnum Value
		{
			get 
			{ 
				return (LoggingFunctionEnum)base.Value; 
			}
			set 
			{ 
				base.Value = (byte)value;
			}
		}

		public FieldLoggingFunctionEnum()
		{
		}

		public FieldLoggingFunctionEnum(LoggingFunctionEnum channelType)
		{
			Value = channelType;
		}
	}
}
