/*
 * Holds an unsigned 32-bit integer, written in decimal and read with DeviceCulture's number
 * format; the default value is 0.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldUInt32 : Field<UInt32>
    {

        public FieldUInt32(UInt32 value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldUInt32()
            : this(0)
        {
        }


        /// <summary>
        /// Redeclares the base OriginalValue with the UInt32 type and returns the same value.
        /// </summary>
        public new UInt32 OriginalValue
        {
            get { return base.OriginalValue; }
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
            UInt32 uintOutput = 0;

            // Negative text or text above 4294967295 fails to parse; Value is then left unchanged
            // and false is returned.
            if (UInt32.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out uintOutput))
            {
                Value = uintOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
