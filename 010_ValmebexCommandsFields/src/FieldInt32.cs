/*
 * Holds a 32-bit signed integer, written in decimal and read with DeviceCulture's number format;
 * the default value is 0.
 */
namespace Valmebex.Commands.Fields
{
    public class FieldInt32 : Field<int>
    {

        public FieldInt32(int value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldInt32()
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
            int intOutput = int.MinValue;

            // A failed parse, which includes out-of-range text, leaves Value unchanged and returns
            // false.
            if (int.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out intOutput))
            {
                Value = intOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
