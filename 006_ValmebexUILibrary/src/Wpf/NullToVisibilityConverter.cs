using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    [ValueConversion(typeof(object), typeof(bool))]
    public class NullToVisibilityConverter : VisibilityConverterBase
    {
        /// <summary>
        /// With Not false, null gives Collapsed, or Hidden when HideInsteadOfCollapse is set. With
        /// Not true, the result is inverted, so only null shows.
        /// </summary>
        private Visibility GetVisibility(bool val)
        {
            if (val)
                return Visibility.Visible;
            return HideInsteadOfCollapse ? Visibility.Hidden : Visibility.Collapsed;
        }

        public override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This line determines that the object is visible, the ^ is an xor between
            // null and the Not value, essentially inverts the output when Not is true.
            return GetVisibility(this.Not ^ !(value == null));
        }

        public override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter works one way only.
            throw new NotImplementedException();
        }
    }
}
