/*
 * Holds an ErrorCode read from a decimal number. Only non-negative values that are defined members
 * of the enum are accepted; anything else returns false and leaves Value untouched.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldErrorCode : Field<ErrorCode>
    {
        public FieldErrorCode()
            : base()
        {
            // The starting code is accepted as the original, so OnToString writes an empty string
            // until Value changes.
            Value = ErrorCode.COMMAND_TOO_LONG;
            AcceptChanges();
        }

        public new ErrorCode Value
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

        public new ErrorCode OriginalValue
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

        protected override bool OnParse(string strField)
        {
            bool ret = false; 
            int eVal = 0;

            // Text that is not an integer fails here and does not touch Value.
            if (int.TryParse(strField, out eVal))
            {
                // Only defined codes pass; ERR_INTERNAL is 255, past the sequential codes.
                if (eVal < 0 || !Enum.IsDefined(typeof(ErrorCode), eVal))
                {
                    return ret; 
                }
                else
                {
                    Value = (ErrorCode)eVal;
                    ret = true; 
                    return ret;
                }
            }

            return ret;
        }

        protected override string OnToString()
        {
            if (IsChanged)
                return Value.ToString();
            return "";
        }
    }
}
