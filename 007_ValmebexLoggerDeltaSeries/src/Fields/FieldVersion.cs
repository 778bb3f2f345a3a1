/*
 * Holds a System.Version written with Version.ToString and parsed by its constructor. Text the
 * constructor rejects, such as a single number without a minor part, returns false and leaves
 * Value unchanged.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldVersion : Field<Version>
    {
        protected override string OnToString()
        {
            return Value.ToString(); 
        }

        protected override bool OnParse(string strField)
        {
            try
            {
                Value = new Version(strField);
                return true; 
            }
            catch
            {
                return false; 
            }
        }
    }
}
