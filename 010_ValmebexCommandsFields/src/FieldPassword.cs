/*
 * A string field whose text form tells null apart from empty. A null value is written as an empty
 * string, an empty value as "$0", and any other value with its escape sequences added. On parsing,
 * empty text gives null and any other text is unescaped.
 */
namespace Valmebex.Commands.Fields
{
    public class FieldPassword : FieldString
    {

        public FieldPassword(string value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldPassword(string value, FieldValidationCallback validationCallback)
            : base(value, validationCallback)
        {
            Value = value;
            AcceptChanges();
        }

        /// <summary>
        /// The default value is null, which is written as empty text.
        /// </summary>
        public FieldPassword()
            : this(null)
        {
        }

        public bool IsEmpty { get; set; }


        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            string strField = "";

            if (Value == null)
            {
                strField = string.Empty;
            }
            else if (Value == string.Empty)
            {
                // An empty but non-null value needs a marker of its own, because empty text
                // already stands for null.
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
            // Empty input clears the value to null rather than to an empty string.
            if (strField.Length > 0)
                Value = EscapeSequence.RemoveEscapedCharacters(strField);
            else
                Value = null;

            // Parsing always succeeds; any problem with the escape sequences is left to
            // EscapeSequence.
            return true;
        }
    }
}
