/*
 * Base for converters that chain onto another converter: Convert runs NestedConverter first and
 * passes its result to the subclass's OnConvert, while ConvertBack runs OnConvertBack first and
 * then NestedConverter.ConvertBack, so each direction undoes the other in reverse order.
 * Subclasses supply only the two On methods. NestedConverter starts as null and is used without a
 * check, so it has to be set before either conversion is called.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valmebex.ValueConverters
{
    public abstract class NestedValueConverter : IValueConverter
    {
        private IValueConverter m_NestedConverter = null;

        public abstract object OnConvert(object value, Type targetType, object parameter, CultureInfo culture);
        public abstract object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        public IValueConverter NestedConverter
        {
            get { return m_NestedConverter; }
            set { m_NestedConverter = value; }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both stages get the same targetType, parameter and culture.
            object p_Value = NestedConverter.Convert(value, targetType, parameter, culture);
            return this.OnConvert(p_Value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object p_Value = OnConvertBack(value, targetType, parameter, culture);
            return NestedConverter.ConvertBack(p_Value, targetType, parameter, culture);
        }

        #endregion

    }
}
