/*
 * Wraps an enum value for display through the ToUIObject extension when a binding reads it, and
 * unwraps an EnumUIObject back to its Value when the binding writes back.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Valmebex.UILibrary
{
    [ValueConversion(typeof(Enum), typeof(EnumUIObject))]
    public class EnumToEnumUIObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not enums, including null, skip both branches and are returned
            // unchanged.
            if (value is Enum)
                if (parameter is EnumUIObjectArgs)
                {
                    var args = parameter as EnumUIObjectArgs;
                    return (value as Enum).ToUIObject(args);
                }
                else
                    return (value as Enum).ToUIObject();
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than an EnumUIObject passes back unchanged.
            if (value is EnumUIObject)
            {
                EnumUIObject e = value as EnumUIObject;
                return e.Value;
            }
            return value;
        }
    }
}
