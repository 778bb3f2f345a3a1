/*
 * Holds a float that is written and read with DeviceCulture's number format. Value and
 * OriginalValue are redeclared as float and pass straight through to the base. The parameterless
 * constructor starts at 0.0f, and the validation-only constructor starts at float.MinValue.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldFloat : Field<float>
    {

        public FieldFloat(float value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldFloat(float value, FieldValidationCallback validationCallback)
            : base(validationCallback)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldFloat()
            : this(0.0f)
        {
        }

        public FieldFloat(FieldValidationCallback validationCallback)
            : this(float.MinValue, validationCallback)
        {
        }

        /// <summary>
        /// Hides the base property with the same behaviour; it only changes the declared type when
        /// accessed through FieldFloat.
        /// </summary>
        public new float Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        public new float OriginalValue
        {
            get { return base.OriginalValue; }
        }

        protected override bool OnHasChanges()
        {
            // Compares exactly, so any difference in bits, however small, counts as a change.
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            return Value.ToString(DeviceCulture.Instance.NumberFormat);
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            float fltOutput = float.MinValue;

            // NumberStyles.Float accepts a leading sign, a decimal point and an exponent but not
            // thousands separators.
            if (float.TryParse(strField, System.Globalization.NumberStyles.Float, DeviceCulture.Instance.NumberFormat, out fltOutput))
            {
                Value = fltOutput;
                blnSucceeded = true;
            }
            else Console.WriteLine("Failed to parse : " + strField + " to a Float!");
            return blnSucceeded;
        }
    }
}
