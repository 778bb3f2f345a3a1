/*
 * Holds an int that is written as uppercase hexadecimal without a prefix and read back with
 * NumberStyles.HexNumber.
 */
namespace Valmebex.Commands.Fields
{
    public class FieldHex : Field<int>
    {

        public FieldHex(int value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldHex()
        {
        }

        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            // For example 255 is written as "FF", and -1 as "FFFFFFFF" because of its two's
            // complement bits.
            return string.Format("{0:X}", Value);
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            int intOutput = int.MinValue;

            // HexNumber allows neither a sign nor a "0x" prefix; "FFFFFFFF" parses back to -1, so
            // negative values survive a round trip.
            if (int.TryParse(strField, System.Globalization.NumberStyles.HexNumber, DeviceCulture.Instance.NumberFormat, out intOutput))
            {
                Value = intOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
