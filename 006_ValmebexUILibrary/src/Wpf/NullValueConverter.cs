/*
 * Converts any bound value to a bool that says whether the value is non-null, flipped when Not is
 * set. Only the forward direction is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    [ValueConversion(typeof(object), typeof(bool))]
    public class NullValueConverter : IValueConverter
    {
        private bool not;
        public bool Not { get => not; set => not = value; }

        public NullValueConverter()
        {
            Not = false;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value with Not false gives false ^ false = false, and a non-null value with
            // Not true gives true ^ true = false.
            return Not ^ !(value == null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
