/*
 * Formats a decimal as text left-padded with zeros to at least the digit count given in the
 * converter parameter, keeping any minus sign in front: value 42 with parameter "5" becomes
 * "00042", and -7 with "3" becomes "-007".
 */
using System;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    [ValueConversion(typeof(decimal), typeof(string))]
    public class DecimalToMultiDigitConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int minDigitHolder = 0;
            decimal decValue = new decimal(0);

            // The unchanged value is returned when either input is null or either fails to parse.
            if(parameter != null && value != null && Int32.TryParse(parameter.ToString(), out minDigitHolder) && Decimal.TryParse(value.ToString(), out decValue))
            {
                string result = new string('0', minDigitHolder);
                // The length counts every character of the unsigned number text, including a
                // decimal separator, so 1.5 with parameter "4" gives "01.5".
                int digitsToSynthesize = decValue.ToString().TrimStart(new char[] { '-' }).Length;
                if(digitsToSynthesize <= result.Length)
                {
                    // For 42 and "5": "00000" is cut to "000", then "42" is appended; a number
                    // already at least that long is returned as is.
                    result = result.Remove(result.Length - digitsToSynthesize);
                    result = String.Format("{0}{1}{2}", decValue < 0 ? "-" : "", result, decValue.ToString().TrimStart(new char[] { '-' }));
                }
                else 
                    result = decValue.ToString();
                return result;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
