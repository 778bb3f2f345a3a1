using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class TypeFilterConverter : ConverterBase
    {
        private Type _Type;
		public Type Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

        private object _FallbackValue;
		public object FallbackValue
		{
			get { return _FallbackValue; }
			set { _FallbackValue = value; }
		}

        /// <summary>
        /// With no FallbackValue set, every value that does not match converts to null.
        /// </summary>
        public TypeFilterConverter()
        {
            FallbackValue = null;
        }

        /// <summary>
        /// Checks that the value passed is of the Type
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The match is on the exact type, so subclasses are rejected. With Type set to
            // Control, a Button gets FallbackValue. A null Type never matches a non-null value.
            if (value != null)
                if (value.GetType() == this.Type)
                    return value;
            return FallbackValue;
        }

        /// <summary>
        /// No support for this, there isn't a good way to do this right.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter works one way only.
            throw new NotImplementedException();
        }
    }
}
