/*
 * Presents a one-byte field as a LoggingFunctionEnum, casting the current and original values from
 * the stored byte. Both properties are virtual so that subclasses can replace the mapping.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldDataType : FieldUInt8
    {
        public new virtual LoggingFunctionEnum Value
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

        public new virtual LoggingFunctionEnum OriginalValue
        {
            get
            {
                return (LoggingFunctionEnum)base.OriginalValue;
            }
        }
    }
}
