/*
 * Holds an optional float written in the logger's number format, where the single letter N stands
 * for no value. Each constructor accepts its starting value, so a new field has no pending change.
 * The parameterless constructor starts at 0 and the callback-only one starts at null.
 */
using System;
using DalleRex.CommonLib;
using System.Globalization;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldNullableFloat : Field<float?>
    {
        public FieldNullableFloat(float? value)
            : base()
        {
            Value = value;
            AcceptChanges(); 
        }

        public FieldNullableFloat(float? value, FieldValidationCallback validationCallback)
            : base(validationCallback)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldNullableFloat() : this((float?)0)
        {
        }

        public FieldNullableFloat(FieldValidationCallback validationCallback)
            : this(null, validationCallback)
        {
        }

        public new float? Value { get { return base.Value; } set { base.Value = value; } }

        public new float? OriginalValue
        {
            get
            {
                return base.OriginalValue;
            }
        }
        
        protected override bool OnHasChanges()
        {
            return Value != OriginalValue;
        }

        protected override string OnToString()
        {
            if (!Value.HasValue)
                return "N";
            else
                return Value.Value.ToString(LoggerCulture.Instance.NumberFormat); 
        }

        protected override bool OnParse(string strField)
        {
            bool retVal = false; 
            float testValue = float.MinValue;
            if (strField == "N")
            {
                Value = null;
                retVal = true; 
            }
            else if (float.TryParse(strField, System.Globalization.NumberStyles.Float, LoggerCulture.Instance.NumberFormat, out testValue))
            {
                Value = testValue;
                retVal = true; 
            }
            else
                Console.WriteLine("Failed to parse : " + strField + " to a Float!");
            // A false result leaves Value as it was, and the failure is only reported on the
            // console.
            return retVal; 
        }
    }
}
