/*
 * Runs the MultiBoolConverter logic and maps its bool to Visible, or to Hidden or Collapsed
 * depending on HideInsteadOfCollapse. Not is already applied by the base, so setting it swaps
 * which case is visible.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class MultiBoolToVisibility : MultiBoolConverter
    {
        private bool _HideInsteadOfCollapse;
        public bool HideInsteadOfCollapse
        {
            get { return _HideInsteadOfCollapse; }
            set { _HideInsteadOfCollapse = value; }
        }

        private Visibility GetVisibility(bool val)
        {
            if (val)
                return Visibility.Visible;
            return HideInsteadOfCollapse ? Visibility.Hidden : Visibility.Collapsed;
        }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast holds because the base Convert returns a bool on every path, including
            // false for an empty input.
            return GetVisibility((bool)base.Convert(values, targetType, parameter, culture));
        }

        public override object[] ConvertBack(Object value, Type[] targetTypes, Object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
