/*
 * Holds a 64-bit signed integer, written in decimal and read with DeviceCulture's number format;
 * the default value is Int64.MinValue.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldLong : Field<long>
    {

        public FieldLong(long value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldLong()
            : this(Int64.MinValue)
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
            long intOutput = Int64.MinValue;

            // A failed parse, which includes out-of-range text, leaves Value unchanged and returns
            // false.
            if (Int64.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out intOutput))
            {
                Value = intOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
