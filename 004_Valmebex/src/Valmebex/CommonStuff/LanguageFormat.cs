/*
 * Supplies one fixed set of number and date formats, with '.' as the decimal mark, ',' grouping in
 * threes, a pound currency symbol and day-first dates, which each instance builds in its
 * constructor. The static helpers work apart from those instances: they rewrite a user-typed
 * number so its decimal mark matches the current culture, then parse it with the culture's rules.
 * Parse failures come back as zero rather than as exceptions.
 */
using System;

using System.Globalization;

namespace Valmebex.CommonStuff
{
    public class LanguageFormat
    {
        /// <summary>
        /// Each LanguageFormat instance owns its own writable copy, filled once by the constructor,
        /// so callers can read the formats but changing them affects only that instance.
        /// </summary>
        private NumberFormatInfo m_nfiDefault = new NumberFormatInfo();
        private DateTimeFormatInfo m_dtfiDefault = new DateTimeFormatInfo();

        public NumberFormatInfo NumberFormat
        {
            get { return m_nfiDefault; }
        }

        public DateTimeFormatInfo DateTimeFormat
        {
            get { return m_dtfiDefault; }
        }

        /// <summary>
        /// Reads the current thread culture on every call, not the fixed format above;
        /// NumberSeparator relies on this to match what double.Parse expects.
        /// </summary>
        public static string NumberDecimalSeparator
        {
            get { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; }
        }

        public static string TimeSeparator
        {
            get { return DateTimeFormatInfo.CurrentInfo.TimeSeparator; }
        }

        public static string DateSeparator
        {
            get { return DateTimeFormatInfo.CurrentInfo.DateSeparator; }
        }

        public LanguageFormat()
        {
            SetupNumberFormat();
            SetupDateTimeFormat();
        }

        private void SetupNumberFormat()
        {
            m_nfiDefault.CurrencyDecimalDigits = 2;
            m_nfiDefault.CurrencyDecimalSeparator = m_nfiDefault.PercentDecimalSeparator = m_nfiDefault.NumberDecimalSeparator = ".";
            m_nfiDefault.CurrencyGroupSeparator = m_nfiDefault.PercentGroupSeparator = m_nfiDefault.NumberGroupSeparator = ",";
            // Digits are grouped in threes from the decimal point, so 1234567.5 formatted with "N"
            // gives "1,234,567.50".
            m_nfiDefault.CurrencyGroupSizes = m_nfiDefault.PercentGroupSizes = m_nfiDefault.NumberGroupSizes = new int[] { 3 };
            // Pattern 1 puts the sign directly before the number: -5 prints as "-5.00", and as
            // currency "-£5.00".
            m_nfiDefault.CurrencyNegativePattern = m_nfiDefault.NumberNegativePattern = 1;
            // Currency pattern 0 puts the symbol right before the amount ("£5.00"); percent
            // pattern 0 puts a space before the symbol ("5.00 %", "-5.00 %").
            m_nfiDefault.CurrencyPositivePattern = m_nfiDefault.PercentNegativePattern = m_nfiDefault.PercentPositivePattern = 0;
            m_nfiDefault.NumberDecimalDigits = m_nfiDefault.PercentDecimalDigits = 2;
            m_nfiDefault.CurrencySymbol = "£";
            m_nfiDefault.NaNSymbol = "NaN";
            m_nfiDefault.PositiveInfinitySymbol = "Infinity";
            m_nfiDefault.NegativeInfinitySymbol = "-Infinity";
            m_nfiDefault.PositiveSign = "+";
            m_nfiDefault.NegativeSign = "-";
            m_nfiDefault.PercentSymbol = "%";
            m_nfiDefault.PerMilleSymbol = "‰";
        }

        private void SetupDateTimeFormat()
        {
            m_dtfiDefault.AbbreviatedDayNames = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
            // DateTimeFormatInfo requires 13 month names to allow for 13-month calendars, so the
            // last entry is left empty.
            m_dtfiDefault.AbbreviatedMonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "" };
            m_dtfiDefault.AMDesignator = "AM";
            // With FirstDay and a Monday week start, week 1 begins on 1 January and each later
            // week begins on a Monday.
            m_dtfiDefault.CalendarWeekRule = CalendarWeekRule.FirstDay;
            m_dtfiDefault.DateSeparator = "/";
            m_dtfiDefault.DayNames = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
            m_dtfiDefault.FirstDayOfWeek = DayOfWeek.Monday;
            // All patterns use 24-hour "HH", so the AM and PM designators do not appear in these
            // patterns.
            m_dtfiDefault.FullDateTimePattern = "dd MMMM yyyy HH:mm:ss";
            m_dtfiDefault.LongDatePattern = "dd MMMM yyyy";
            m_dtfiDefault.LongTimePattern = "HH:mm:ss";
            m_dtfiDefault.MonthDayPattern = "dd MMMM";
            m_dtfiDefault.MonthNames = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December", "" };
            m_dtfiDefault.PMDesignator = "PM";
            m_dtfiDefault.ShortDatePattern = "dd/MM/yyyy";
            m_dtfiDefault.ShortTimePattern = "HH:mm";
            m_dtfiDefault.TimeSeparator = ":";
            m_dtfiDefault.YearMonthPattern = "MMMM yyyy";
        }

        /// <summary>
        /// Example under a comma culture: "1,234.5" has its last '.' after its last ',', so it
        /// becomes "1234.5"; it then has no comma, so '.' is swapped and "1234,5" is returned.
        /// </summary>
        public static string NumberSeparator(string a_strValue)
        {
            // When a full stop follows the last comma, commas are group separators and are
            // dropped. Otherwise a comma anywhere after the first character is taken as the decimal
            // mark; otherwise a full stop is. Either becomes the current culture's separator, so
            // "3,5" and "3.5" both parse under a comma culture.
            if (a_strValue.LastIndexOf('.') > a_strValue.LastIndexOf(','))
                a_strValue = a_strValue.Replace(",", "");
            if (a_strValue.IndexOf(",", 0, a_strValue.Length) > 0)
                return a_strValue.Replace(",", NumberDecimalSeparator);
            else
                return a_strValue.Replace(".", NumberDecimalSeparator);
        }

        /// <summary>
        /// Any failure, including null, empty or non-numeric text, returns 0.0, so a real zero
        /// cannot be told apart from bad input.
        /// </summary>
        public static double NumberSeparatorDouble(string a_strValue)
        {
            double dblOutput;

            try
            {
                dblOutput = double.Parse(NumberSeparator(a_strValue));
            }
            catch
            {
                dblOutput = 0.0;
            }

            return dblOutput;
        }

        /// <summary>
        /// Same path as NumberSeparatorDouble but parsed as float, with 0.0F on any exception.
        /// </summary>
        public static float NumberSeparatorFloat(string a_strValue)
        {
            float fOutput;

            try
            {
                fOutput = float.Parse(NumberSeparator(a_strValue));
            }
            catch
            {
                fOutput = 0.0F;
            }

            return fOutput;
        }
    }
}
