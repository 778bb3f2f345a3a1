/*
 * Maps a boolean to the single letters E for true and N for false, in both directions. Any other
 * text, including the lowercase letters, fails to parse and leaves Value unchanged.
 */
using System;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldEcoFlag : Field<Boolean>
    {
        protected override bool OnParse(string strField)
        {
            switch (strField)
            {
                case "N": 
                    Value = false;
                    return true;
                case "E":
                    Value = true; 
                    return true;
                default:
                    return false; 
            }
        }

        protected override string OnToString()
        {
            if (Value)
                return "E";
            else
                return "N"; 
        }
    }
}
