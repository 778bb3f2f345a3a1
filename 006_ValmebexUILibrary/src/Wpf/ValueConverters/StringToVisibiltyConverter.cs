/*
 * Maps a string to a Visibility for one-way bindings. Null or empty text gives Collapsed, or
 * Hidden when IsHidden is true, so the element either gives up or keeps its layout space; any
 * other text gives Visible.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf.ValueConverters
{
    public class StringToVisibiltyConverter : IValueConverter
    {
        public bool IsHidden { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a string or null, because this cast throws for any other
            // type.
            if (string.IsNullOrEmpty((string)value))
            {
                return IsHidden ? Visibility.Hidden : Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
