/*
 * Holds a 16-bit signed integer, written in decimal and read with DeviceCulture's number format;
 * the default value is Int16.MinValue.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldInt16 : Field<Int16>
    {

        public FieldInt16(Int16 value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldInt16()
            : this(Int16.MinValue)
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
            Int16 intOutput = Int16.MinValue;

            // Text outside -32768 to 32767, for example "40000", fails to parse; Value is then
            // left unchanged and false is returned.
            if (Int16.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out intOutput))
            {
                Value = intOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
