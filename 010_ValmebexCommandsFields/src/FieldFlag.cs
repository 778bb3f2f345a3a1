/*
 * Holds a tri-state flag as bool? and writes and reads it as one digit: 0 for false, 1 for true
 * and 2 for null.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldFlag : Field<bool?>
    {

        public FieldFlag(bool value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldFlag()
            : this(false)
        {
        }

        protected override bool OnHasChanges()
        {
            // Nullable equality treats two nulls as equal, so null to null is not counted as a
            // change.
            return !(Value == OriginalValue);
        }

        protected override string OnToString()
        {
            // A null value is written as "2"; otherwise false and true become 0 and 1.
            if (!Value.HasValue) return "2";
            else return Convert.ToInt32(Value).ToString();
        }

        protected override bool OnParse(string strField)
        {
            bool blnSucceeded = false;
            int intOutput = int.MinValue;

            if (int.TryParse(strField, System.Globalization.NumberStyles.Integer, DeviceCulture.Instance.NumberFormat, out intOutput))
            {
                // An integer outside 0 to 2 reaches no case, so Value stays unchanged, yet the
                // parse still reports success.
                switch (intOutput)
                {
                    case 0:
                        Value = false;
                        break;
                    case 1:
                        Value = true;
                        break;
                    case 2:
                        Value = null;
                        break;
                }
                blnSucceeded = true;
            }
            return blnSucceeded;
        }
    }
}
