using System;
using System.Globalization;

namespace Valmebex.Phocus.PhocusCore.Fields
{
    /// <summary>
    /// Date and time in one field, written and read as "dd/MM/yy HH:mm:ss", the form the comms
    /// module uses for record and file times.
    /// </summary>
    public class FieldTimestamp : Field<DateTime>
    {
        private const string FORMAT = "dd/MM/yy HH:mm:ss";

        protected override bool OnHasChanges()
        {
            return Value != OriginalValue;
        }

        protected override string OnToString()
        {
            return Value.ToString(FORMAT, DateTimeFormatInfo.InvariantInfo);
        }

        protected override bool OnParse(string strField)
        {
            DateTime value;
            if (DateTime.TryParseExact(strField, FORMAT, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out value))
            {
                Value = value;
                return true;
            }
            return false;
        }
    }
}
