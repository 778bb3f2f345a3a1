using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Provides an abstract class for value converters, and contains specific properties for value conversion flow control.
    /// </summary>
    public abstract class ConverterBase : IValueConverter
    {
        private bool not;
        private bool invert;
        private bool hideInsteadOfCollapse;

        /// <summary>
        /// Called to convert the provided data.
        /// </summary>
        /// <param name="value">The parameter that represents the source data to convert.</param>
        /// <param name="targetType">The type of the value that you want to obtain after conversion.</param>
        /// <param name="parameter">The parameter that represents optional parameters passed to the value converter to aid in conversion.</param>
        /// <param name="culture">An object of type <see cref="CultureInfo"/> that is used to customize the conversion, if necessary (such as to assist in currency conversions).</param>
        public abstract object OnConvert(object value, Type targetType, object parameter, CultureInfo culture);
        
        /// <summary>
        /// Called to convert back the converted data provided by the <see cref="OnConvert(object, Type, object, CultureInfo)"/> method to its original source provided data.
        /// </summary>
        /// <param name="value">The parameter that represents the source data to convert back.</param>
        /// <param name="targetType">The type of the value that should be obtained after the conversion back.</param>
        /// <param name="parameter">The parameter that represents the same parameter passed to the value converter to the <see cref="OnConvert(object, Type, object, CultureInfo)"/> method to aid in conversion back.</param>
        /// <param name="culture">An object of type <see cref="CultureInfo"/> that is used to customize the conversion back, if necessary (such as to assist in currency conversions). This is the same culture that was used in the <see cref="OnConvert(object, Type, object, CultureInfo)"/> method call.</param>
        public abstract object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Gets or sets a value that is used to set whether the converter is null-valued. In case you need to null the valure of the converter this is not initially used and needs to be set to <c>true</c>.
        /// </summary>
        public bool Not { get => not; set => not = value; }

        /// <summary>
        /// Gets or sets a value than is used to set whether the converter conversion should be inverted, in which case <see cref="Convert"/> calls <see cref="OnConvertBack(object, Type, object, CultureInfo)"/> and <see cref="ConvertBack"/> calls <see cref="OnConvert(object, Type, object, CultureInfo)"/>.
        /// </summary>
        public bool Invert { get => invert; set => invert = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConverterBase"/> class. Any inheritors of this class must call this base method if they overload the constructor.
		/// </summary>
		public ConverterBase()
		{
			// Both flags start false, so conversion runs forward unless configured otherwise.
			Not = false;
			Invert = false;
		}

		public bool HideInsteadOfCollapse { get => hideInsteadOfCollapse; set => hideInsteadOfCollapse = value; }

		/// <summary>
		/// When Invert is set, the two directions swap: a binding's forward pass runs
		/// OnConvertBack. A subclass must therefore implement both methods if it is used inverted.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
                if (Invert)
                {
                    return OnConvertBack(value, targetType, parameter, culture);
                }
				return OnConvert(value, targetType, parameter, culture);
			}
			catch (NotImplementedException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// This mirrors Convert; with Invert set, writing back to the source runs OnConvert.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
            try
            {
                if(Invert)
                {
                    return OnConvert(value, targetType, parameter, culture);
                }
                return OnConvertBack(value, targetType, parameter, culture);
            }
            catch (NotImplementedException ex)
            {
                throw ex;
            }
		}
	}
}
