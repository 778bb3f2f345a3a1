/*
 * Holds a ProfileFlagType that is written as its integer and read back with Enum.Parse, which
 * accepts either the number or the member name. The field starts at FixedWidth, accepted as the
 * original value.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldProfileType : Field<ProfileFlagType>
    {
        public FieldProfileType()
            : base()
        {
            Value = ProfileFlagType.FixedWidth;
            AcceptChanges();
        }

        protected override string OnToString()
        {
            return ((int)Value).ToString();
        }

        protected override bool OnParse(string strField)
        {
            try
            {
                object retVal = Enum.Parse(typeof(ProfileFlagType), strField);
                if (retVal != null && retVal is ProfileFlagType)
                {
                    Value = (ProfileFlagType)retVal;
                    return true;
                }
            }
            catch (Exception)
            {
                // Text that Enum.Parse rejects resets Value to FixedWidth, and the method then
                // returns false.
                Value = ProfileFlagType.FixedWidth; 
            }
            return false; 
        }
    }
}
