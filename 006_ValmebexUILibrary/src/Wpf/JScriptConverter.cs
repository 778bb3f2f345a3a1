/*
 * Binding converter that passes the ConverterParameter string and the bound values to a shared
 * Eval instance and returns what it evaluates to. The single-value form wraps its value in a
 * one-element array and goes through the multi-value form. Converting back is not supported in
 * either form.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    public class JScriptConverter : IMultiValueConverter, IValueConverter
    {
        public JScriptConverter()
        {
        }

        public bool TrapExceptions {get; set;}

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // With no parameter there is no expression, so the result is null and Eval is not
                // called.
                if (parameter == null) return null;

                var ret = m_Eval.Evaluate(parameter.ToString(), values);
                return ret;
            }
            catch
            {
                // With TrapExceptions set, any failure becomes a null result; otherwise the
                // exception reaches the binding.
                if (TrapExceptions) return null;
                throw;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Static, so every converter instance shares one evaluator.
        /// </summary>
        private static Eval m_Eval = new Eval();
        private static object padLock = new object();
    }

}
