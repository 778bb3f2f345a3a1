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
            // The value is formatted with DeviceCulture, the same culture used for parsing. The
            // not-set value double.MinValue is written in round-trip form, as its shorter form
            // overflows when parsed back.
            return Value.ToString(Value == double.MinValue ? "R" : null, DeviceCulture.Instance.NumberFormat);
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            double dblOutput = double.MinValue;

            // A sign and an exponent are accepted, for example "-1.5".
            if (double.TryParse(strField, NumberStyles.Float, DeviceCulture.Instance.NumberFormat, out dblOutput))
            {
                Value = dblOutput;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
