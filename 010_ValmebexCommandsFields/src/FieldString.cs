/*
 * A string field that adds escape sequences on writing and removes them on reading. Null and empty
 * values are both written as "$0", so they are not told apart in text.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldString : Field<string>
    {

        public FieldString(string value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldString(string value, FieldValidationCallback validationCallback)
            : base(validationCallback)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldString()
            : this(null)
        {
        }

        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            string strField = "";

            // Null and empty take the same branch, so both become "$0".
            if (string.IsNullOrEmpty(Value))
            {
                strField = "$0";
            }
            else
            {
                strField = EscapeSequence.AddEscapedCharacters(Value);
            }
            return strField;
        }

        protected override bool OnParse(string strField)
        {
            // After unescaping, NUL characters at either end are trimmed; parsing always reports
            // success.
            Value = EscapeSequence.RemoveEscapedCharacters(strField).Trim('\0');
            return true;
        }
    }
}
