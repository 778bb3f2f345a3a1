/*
 * Holds a DateTime that is read and written as text in one of four fixed formats chosen by
 * DisplayType. OnToString formats with DeviceCulture's DateTimeFormat, and OnParse reads with the
 * invariant culture in the same exact format. If m_AlwaysReturnCurrentTime is true, the text is
 * the current clock time and HasChanges is always true.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldDateTime : Field<DateTime>
    {
        private DisplayType m_DisplayType;
        private bool m_AlwaysReturnCurrentTime = false;
        
        public enum DisplayType
        {
            DateSlashed = 0,   // dd/MM/yy format
            Date = 1,          // ddMMyy format
            ShortTime = 2,     // HH:mm format
            LongTime = 3,      // HH:mm:ss format
        }

        public FieldDateTime(DateTime value, DisplayType display)
        {
            m_DisplayType = display;
            Value = value;
            // Accepting changes makes the initial value the original, so a new field reports no
            // changes.
            AcceptChanges();
        }

        public FieldDateTime(DateTime value, DisplayType display, FieldValidationCallback validationCallback) : base(validationCallback)
        {
            m_DisplayType = display;
            Value = value;
            AcceptChanges();
        }

        /// <summary>
        /// The default is DateTime.MinValue shown in the ddMMyy format.
        /// </summary>
        public FieldDateTime() : this(DateTime.MinValue, DisplayType.Date)
        {
        }

        public FieldDateTime(DisplayType display) : this(DateTime.MinValue, display)
        {
        }

        /// <summary>
        /// Maps DisplayType to its format string; a value outside the four cases gives an empty
        /// string.
        /// </summary>
        private string GetDateFormat()
        {
            string dtFormat = "";
            switch (m_DisplayType)
			{
                case DisplayType.DateSlashed:
                    dtFormat = "dd/MM/yy";
                    break;
                case DisplayType.Date:
                    dtFormat = "ddMMyy";
                    break;
                case DisplayType.LongTime:
                    dtFormat = "HH:mm:ss";
                    break;
                case DisplayType.ShortTime:
                    dtFormat = "HH:mm";
                    break;
            }
            return dtFormat;
        }

        protected override bool OnHasChanges()
        {
            if (m_AlwaysReturnCurrentTime) return true;
            else return base.OnHasChanges();
        }

        protected override string OnToString()
        {
            string strValue = string.Empty;
            if (m_AlwaysReturnCurrentTime)
            {
                // Always return the current date/time
                strValue = DateTime.Now.ToString(GetDateFormat(), DeviceCulture.Instance.DateTimeFormat);
            }
            else strValue = Value.ToString(GetDateFormat(), DeviceCulture.Instance.DateTimeFormat);
            return strValue;
        }

        protected override bool OnParse(string strField)
        {
            DateTime dtOutput = DateTime.MinValue;
            bool blnSucceeded = false;

            if (DateTime.TryParseExact(strField, GetDateFormat(), System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.None, out dtOutput))
            {
                blnSucceeded = true;

                // A parsed year before 2000 is moved forward a century, so for example 1995
                // becomes 2095.
                if (dtOutput.Year < 2000) dtOutput = dtOutput.AddYears(100);
                Value = dtOutput;
            }
            else
            {
                // Text that does not match the format sets Value to DateTime.MinValue and still
                // reports success, so this parse returns true for any input.
                Value = DateTime.MinValue;
                blnSucceeded = true;
            }
            return blnSucceeded;
        }

    }
}
