/*
 * Holds an unsigned 16-bit integer, written in decimal and read with DeviceCulture's number
 * format; the default value is 0.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldUInt16 : Field<UInt16>
    {

        public FieldUInt16(UInt16 value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldUInt16()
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
            UInt16 uintOutput = 0;

            // Negative text or text above 65535 fails to parse; Value is then left unchanged and
            // false is returned.
            if (UInt16.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out uintOutput))
            {
                Value = uintOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
