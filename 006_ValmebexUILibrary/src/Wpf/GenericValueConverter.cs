using System;
using System.Globalization;
using System.Linq;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Provides a base class for generic value converters.
    /// </summary>
    /// <typeparam name="TSource">The source type that would be converted from. The result gets stored in the corresponding target property.</typeparam>
    /// <typeparam name="TTarget">The target type that would be converted to. This is used in the method <c>OnConvertBack</c> to back partially convert to the original source.</typeparam>
    public abstract class GenericValueConverter<TSource, TTarget> : ConverterBase
    {
        /// <summary>
        /// Called to convert the provided data.
        /// </summary>
        /// <param name="value">The parameter that represents the source data to convert. This should be typed explicitly for <c>TSource</c>.</param>
        /// <param name="targetType">The type of the value that you want to obtain after conversion.</param>
        /// <param name="parameter">The parameter that represents optional parameters passed to the value converter to aid in conversion.</param>
        /// <param name="culture">An object of type <see cref="CultureInfo"/> that is used to customize the conversion, if necessary (such as to assist in currency conversions).</param>
        public abstract TTarget OnConvert(TSource value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Called to convert back the converted data provided by the <see cref="OnConvert(TSource, Type, object, CultureInfo)"/> method to its original source provided data.
        /// </summary>
        /// <param name="value">The parameter that represents the source data to convert back. This should be typed explicitly for <c>TTarget</c>.</param>
        /// <param name="targetType">The type of the value that should be obtained after the conversion back.</param>
        /// <param name="parameter">The parameter that represents the same parameter passed to the value converter to the <see cref="OnConvert(TSource, Type, object, CultureInfo)"/> method to aid in conversion back.</param>
        /// <param name="culture">An object of type <see cref="CultureInfo"/> that is used to customize the conversion back, if necessary (such as to assist in currency conversions). This is the same culture that was used in the <see cref="OnConvert(TSource, Type, object, CultureInfo)"/> method call.</param>
        public abstract TSource OnConvertBack(TTarget value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Input that is not a TSource gives null instead of an exception. For reference types this
        /// includes null, because "is" is false for null, so the typed overload never sees a null
        /// value.
        /// </summary>
        public override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TSource)
            {
                return OnConvert((TSource)value, targetType, parameter, culture);
            }
            else
                return null;
        }

        /// <summary>
        /// The same rule applies in reverse: anything that is not a TTarget, null included, returns
        /// null without calling the typed OnConvertBack.
        /// </summary>
        public override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TTarget)
            {
                return OnConvertBack((TTarget)value, targetType, parameter, culture);
            }
            else
                return null;
        }
    }
}
