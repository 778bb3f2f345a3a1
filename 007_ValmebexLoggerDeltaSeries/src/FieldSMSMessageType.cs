/*
 * Hex field whose value is shown as a MessageTypeCode. The value is cast to and from the int kept
 * in FieldHex. Because the property is declared with new, code holding a FieldHex reference still
 * sees the int Value.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
    public class FieldSMSMessageType : FieldHex
    {
        public new MessageTypeCode Value
        {
            get
            {
                return (MessageTypeCode)base.Value;
            }
            set
            {
                base.Value = (int)value;
            }
        }

        public FieldSMSMessageType()
        {
        }

        public FieldSMSMessageType(MessageTypeCode messageType)
            : base((int)messageType)
        {
        }
    }
}
