/*
 * Holds an unsigned byte, written in decimal and read with DeviceCulture's number format; the
 * default value is 0.
 */
namespace Valmebex.Commands.Fields
{
    public class FieldUInt8 : Field<byte>
    {

        public FieldUInt8(byte value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldUInt8()
            : this(0)
        {
        }

        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            return Value.ToString();
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            byte byteOutput = 0;

            // Text outside 0 to 255, for example "256", fails to parse; Value is then left
            // unchanged and false is returned.
            if (byte.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out byteOutput))
            {
                Value = byteOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
