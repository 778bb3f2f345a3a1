/*
 * Colors a short numeric string by its value: up to 40 steel blue, up to 50 forest green, up to 60
 * orange and red above that. Null or empty input gives null, text longer than three characters
 * gives white, and text that is not an integer gives gray.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    public class ValueColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str == null || str == "")
            {
                return null;
            }
            // Length is checked before parsing, so "1000" is white while "-5" parses and is steel
            // blue.
            if (str.Length > 3)
            {
                return Brushes.White;
            }
            int kp;
            if (!int.TryParse(str, out kp))
            {
                return Brushes.Gray;
            }
            // Bounds are inclusive: 40 is steel blue and 41 forest green.
            if (kp <= 40)
            {
                return Brushes.SteelBlue;
            }
            else if (kp <= 50)
            {
                return Brushes.ForestGreen;
            }
            else if (kp <= 60)
            {
                return Brushes.Orange;
            }
            else
            {
                return Brushes.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
