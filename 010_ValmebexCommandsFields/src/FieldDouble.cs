using System.Globalization;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// Double field; the default value double.MinValue marks it as not set.
    /// </summary>
    public class FieldDouble : Field<double>
    {
        public FieldDouble(double value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldDouble()
            : this(double.MinValue)
        {
        }

        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            // The value is formatted with the current culture, not DeviceCulture, while parsing
            // uses DeviceCulture.
            return Value.ToString();
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            double dblOutput = double.MinValue;

            // AllowDecimalPoint only, so a sign or an exponent fails to parse, for example "-1.5".
            if (double.TryParse(strField, NumberStyles.AllowDecimalPoint, DeviceCulture.Instance.NumberFormat, out dblOutput))
            {
                Value = dblOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
