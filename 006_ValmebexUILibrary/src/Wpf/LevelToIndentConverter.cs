/*
 * Turns an integer nesting level into a left margin of 19 units per level, so level 2 gives
 * Thickness(38, 0, 0, 0); a value that is not an int fails the cast.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class LevelToIndentConverter : IValueConverter
    {
        private const Double c_IndentSize = 19.0;
        public object Convert(object o, Type type,
            object parameter, CultureInfo culture)
        {
            return new Thickness(((int)o *c_IndentSize), 0, 0, 0);
        }

        public object ConvertBack(object o, Type type,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
