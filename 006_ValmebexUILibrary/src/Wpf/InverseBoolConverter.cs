/*
 * Converter that negates bool values in both directions and returns any other value, null
 * included, unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    [ValueConversion(typeof(bool?), typeof(bool?))]
    public class InverseBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bool? holding a value boxes as a plain bool, so it is negated too; a null bool?
            // stays null.
            if (value is bool)
            {
                return !(bool)value;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // The same negation serves both directions because applying it twice gives back
                // the original.
                return !(bool)value;
            }


            return value;
        }


        #endregion
    }
}
