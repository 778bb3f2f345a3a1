/*
 * Formats several bound values into one string, using the binding parameter as a composite format
 * string whose placeholders take the values in order.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class StringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string parameter yields an empty string. The values array must hold at least
            // one item, and a first value whose text is "Serial" is returned as that word
            // unformatted.
            if (parameter is string)
            {
                if (values[0] != null && values[0].ToString() == "Serial")
                    return "Serial";
                else
                    return string.Format((string)parameter, values);
            }
            else
                return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
