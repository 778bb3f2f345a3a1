/*
 * Holds an optional Float21 and converts it with one of two encodings chosen at construction: hex
 * characters by default, or ASCII characters. Parsing and writing both switch on that choice. A
 * null value is written as an empty string.
 */
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldNullableFloat21 : Field<Float21?>
    {
        Float21DataType m_InputCharacterType = Float21DataType.HexCharacters;

        public FieldNullableFloat21()
        {
        }

        public FieldNullableFloat21(Float21DataType inputCharacterType)
        {
            m_InputCharacterType = inputCharacterType;
        }

        public new Float21? Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value; 
            }
        }

        public new Float21? OriginalValue
        {
            get
            {
                return base.OriginalValue;
            }
        }

        protected override bool OnParse(string strField)
        {
            
            try
            {
                // An encoding outside the two cases reaches the default branch, which leaves Value
                // unchanged and still returns true.
                switch (m_InputCharacterType)
                {
                    case Float21DataType.HexCharacters:
                        Value = Float21.FromHex(strField);
                        break;
                    case Float21DataType.ASCIICharacter:
                        Value = Float21.FromASCII(strField);
                        break;
                    default:
                        break;

                }
            }
            catch
            {
                // Any exception from the conversion returns false, and Value keeps its previous
                // content.
                return false;
            }

            return true;
        }

        protected override string OnToString()
        {
            if (Value != null)
            {
                switch (m_InputCharacterType)
                {
                    case Float21DataType.HexCharacters:
                        return Value.Value.ToString(Float21DataType.HexCharacters); 
                    // ASCII and any other encoding are written as ASCII.
                    case Float21DataType.ASCIICharacter:
                    default:
                        return Value.Value.ToString(Float21DataType.ASCIICharacter); 
                }
            }

            return string.Empty;
        }

        
        protected override bool OnHasChanges()
        {
            // Uses the lifted nullable operator, so null compared with null counts as no change.
            return (Value != OriginalValue);
        }
    }
}
