/*
 * Converter that divides a numeric input by Divisor and returns a double; converting back throws
 * NotSupportedException.
 */
using System;
using System.Globalization;

using Valmebex.ValueConverters;

namespace Valmebex.UILibrary.Wpf
{
    public class DivideConverter : ConverterBase
    {
        public double Divisor { get; set; }

        public DivideConverter()
        {
            // A default of 1 passes values through unchanged apart from the conversion to double.
            this.Divisor = 1;
        }

        public override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checked on each call because Divisor can be changed after construction; zero throws
            // here instead of producing infinity.
            if (Divisor == 0) throw new InvalidOperationException("Can't divide by zero");

            if (value is byte) return System.Convert.ToDouble((byte)value) / Divisor;
            // Boxed values are unboxed to their exact type first; an int 10 with Divisor 4 gives
            // 2.5.
            if (value is int) return System.Convert.ToDouble((int)value) / Divisor;
            if (value is short) return System.Convert.ToDouble((short)value) / Divisor;
            if (value is float) return System.Convert.ToDouble((float)value) / Divisor;
            if (value is double) return System.Convert.ToDouble((double)value) / Divisor;

            try { if (value != null) return System.Convert.ToDouble(value, culture) / Divisor; }
            catch { }

            // Reached for null and for values that could not be converted.
            throw new NotSupportedException("Input value must be castable to double.");
        }

        public override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
