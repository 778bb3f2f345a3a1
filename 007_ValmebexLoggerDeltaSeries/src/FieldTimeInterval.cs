/*
 * Converts between TimeInterval values and the text the logger uses for them. Writing picks the
 * largest unit the span reaches and prints the whole count of it. Reading turns the text into a
 * TimeSpan first, then looks for the TimeInterval member with exactly that span. Text that parses
 * but matches no member leaves Value unchanged and reports failure.
 */
using System;
using System.Globalization;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// A time interval as the logger sends it: a number and a unit ("500ms", "05s", "15m", "01h",
    /// "24h"), hh:mm:ss ("05:00:00"), mm:ss ("01:00") or a bare number of seconds ("0" is OFF).
    /// It is written in the number-and-unit form. A length that no TimeInterval has fails to parse.
    /// </summary>
    public class FieldTimeInterval : Field<TimeInterval>
    {
        public FieldTimeInterval(TimeInterval value)
        {
            Value = value;
            AcceptChanges();
        }

        public FieldTimeInterval()
            : this(TimeInterval.OFF)
        {
        }

        protected override bool OnHasChanges()
        {
            return (Value != OriginalValue);
        }

        protected override string OnToString()
        {
            TimeSpan span = Value.ToTimeSpan();
            if (span == TimeSpan.Zero)
                return "00";
            // Units are tried from the smallest up and any remainder is dropped, so 90 minutes
            // prints as "01h"; the "00" format only pads, so 500 ms prints as "500ms".
            if (span.TotalSeconds < 1)
                return span.Milliseconds.ToString("00", CultureInfo.InvariantCulture) + "ms";
            if (span.TotalMinutes < 1)
                return ((int)span.TotalSeconds).ToString("00", CultureInfo.InvariantCulture) + "s";
            if (span.TotalHours < 1)
                return ((int)span.TotalMinutes).ToString("00", CultureInfo.InvariantCulture) + "m";
            return ((int)span.TotalHours).ToString("00", CultureInfo.InvariantCulture) + "h";
        }

        protected override bool OnParse(string strField)
        {
            TimeSpan span;
            // Trimming and lower-casing come first, so " 15M " reads as 15 minutes.
            if (!TryParseSpan((strField ?? string.Empty).Trim().ToLowerInvariant(), out span))
                return false;

            // The first member whose span equals the parsed one is taken.
            foreach (TimeInterval interval in Enum.GetValues(typeof(TimeInterval)))
            {
                if (interval.ToTimeSpan() == span)
                {
                    Value = interval;
                    return true;
                }
            }
            return false;
        }

        private static bool TryParseSpan(string text, out TimeSpan span)
        {
            span = TimeSpan.Zero;
            int number;
            if (text.Length == 0)
                return false;
            if (text.Contains(":"))
            {
                string[] parts = text.Split(':');
                int[] values = new int[3];
                if (parts.Length < 2 || parts.Length > 3)
                    return false;
                for (int i = 0; i < parts.Length; i++)
                {
                    // Parts fill values from the right, so "01:00" lands in minutes and seconds,
                    // giving one minute. NumberStyles.None rejects signs and spaces inside a part.
                    if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out values[3 - parts.Length + i]))
                        return false;
                }
                span = new TimeSpan(values[0], values[1], values[2]);
                return true;
            }

            // "ms" is checked before a single trailing letter, since otherwise "500ms" would read
            // as unit "s" with digits "500m". Text with no trailing letter counts as bare seconds,
            // so "0" gives a zero span.
            string unit = text.EndsWith("ms") ? "ms" : text.Length > 0 && char.IsLetter(text[text.Length - 1]) ? text.Substring(text.Length - 1) : "s";
            string digits = char.IsLetter(text[text.Length - 1]) ? text.Substring(0, text.Length - unit.Length) : text;
            if (!int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                return false;

            switch (unit)
            {
                case "ms": span = TimeSpan.FromMilliseconds(number); return true;
                case "s": span = TimeSpan.FromSeconds(number); return true;
                case "m": span = TimeSpan.FromMinutes(number); return true;
                case "h": span = TimeSpan.FromHours(number); return true;
                // Any other unit letter, such as "d", fails.
                default: return false;
            }
        }
    }
}
