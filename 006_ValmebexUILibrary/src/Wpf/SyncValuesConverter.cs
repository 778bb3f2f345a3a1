/*
 * Keeps several bound sources in step: the target shows the first source's value, and a value
 * written back from the target is copied to every source.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class SyncValuesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no bindings there is nothing to show, so UnsetValue is returned and the binding
            // falls back to its fallback value.
            if (values.Length > 0)
                return values[0];
            else
                return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            object[] values = new object[targetTypes.Length];
            for (int i = 0; i < targetTypes.Length; ++i)
            {
                values[i] = value;
            }
            return values;
        }
    }
}
