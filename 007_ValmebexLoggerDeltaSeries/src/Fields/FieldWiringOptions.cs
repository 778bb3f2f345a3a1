/*
 * Holds WiringOptions whose numeric value is a character code, written as that one character and
 * parsed from the first character of the text. Null or empty input returns false.
 */
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	public class FieldWiringOptions : Field<WiringOptions>
	{
        protected override bool OnParse(string strField)
        {
            if (!string.IsNullOrEmpty(strField))
            {
                char chr = strField[0];
                Value = (WiringOptions)chr;
                return true; 

            }

            return false; 
            
        }

        protected override string OnToString()
        {
            return ((char)Value).ToString();
        }
    }
}
