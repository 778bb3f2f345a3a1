/*
 * Converter between Visibility and bool whose direction is chosen by Invert and whose sense is
 * flipped by Not. With Invert false, Convert maps Visibility to bool and ConvertBack maps bool to
 * Visibility; Invert swaps the two.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class VisibilityToBoolean : IValueConverter
    {
        private bool m_Inverted = false;
        private bool m_Not = false;

        public bool Invert { get { return m_Inverted; } set { m_Inverted = value; } }
        public bool Not { get { return m_Not; } set { m_Not = value; } }

        private object VisibilityToBool(object value)
        {
            // A value of the wrong type gives UnsetValue, which makes the binding use its
            // fallback.
            if (!(value is Visibility)) return DependencyProperty.UnsetValue;

            // Visible gives true, Hidden and Collapsed give false; XOR with Not flips this, so
            // with Not set Collapsed gives true.
            return ((Visibility)value == Visibility.Visible) ^ Not;
        }

        private object BoolToVisibility(object value)
        {
            if (!(value is bool)) return DependencyProperty.UnsetValue;

            // False always maps to Collapsed, never Hidden; with Not set, true gives Collapsed.
            return ((bool)value ^ Not) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Invert picks which helper serves Convert, and ConvertBack uses the other one.
            return (Invert) ? BoolToVisibility(value) : VisibilityToBool(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Invert) ? VisibilityToBool(value) : BoolToVisibility(value);
        }

        #endregion
    }
}
