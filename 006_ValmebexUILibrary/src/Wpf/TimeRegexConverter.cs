/*
 * Multi-value converter whose Convert and ConvertBack both throw NotSupportedException on every
 * call.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class TimeRegexConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Every call throws in either direction, whatever values are passed in.
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
