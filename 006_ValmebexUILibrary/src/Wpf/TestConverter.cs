/*
 * Debugging aid placed in a binding that optionally wraps another converter and writes each value
 * passing through to the debug output. With Converter null, values pass through unchanged in both
 * directions; otherwise the wrapped converter's result is returned. Identifier labels the trace
 * lines so that several instances can be told apart, and BreakIntoDebugger stops in the debugger
 * before each conversion.
 */
using System;
using System.Windows.Data;
using System.Text;
using System.Windows;
using System.Diagnostics;

namespace Valmebex.UILibrary.Wpf
{
    public class TestConverter : IValueConverter
    {
        public IValueConverter Converter { get; set; }
        public string Identifier { get; set; }

        public bool BreakIntoDebugger { get; set; }

        public TestConverter()
        {
            // Default label used when XAML sets no Identifier.
            this.Identifier = "Test Converter";

            this.BreakIntoDebugger = false;
        }


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Runs before the wrapped converter, so its input can be inspected in the debugger.
            if (BreakIntoDebugger) Debugger.Break();
            object p_Result = (this.Converter!=null) ? this.Converter.Convert(value, targetType, parameter, culture) : value;
            // Debug.WriteLine is conditional on DEBUG, so in other builds neither the call nor its
            // formatting runs; null values print as "Null".
            Debug.WriteLine(string.Format("{0} Convert\n\tBackend Value is {1}.\n\tUI target Type is {2}.\n\tParameter is {3}.\n\tOutput is {4}.", 
                Identifier,
                (value != null) ? value.ToString() : "Null",
                targetType.ToString(),
                (parameter != null) ? parameter.ToString() : "Null",
                (p_Result != null) ? p_Result.ToString() : "Null"));
            return p_Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (BreakIntoDebugger) Debugger.Break();
            // The same pass-through rule as Convert, applied to the wrapped converter's
            // ConvertBack.
            object p_Result = (this.Converter != null) ? this.Converter.ConvertBack(value, targetType, parameter, culture) : value;
            Debug.WriteLine(string.Format("{0} ConvertBack\n\tUI Value is {1}.\n\tBackend target Type is {2}.\n\tParameter is {3}.\n\tOutput is {4}.",
                Identifier,
                (value != null) ? value.ToString() : "Null",
                targetType.ToString(),
                (parameter!=null)?parameter.ToString():"Null",
                (p_Result != null) ? p_Result.ToString() : "Null"));
            return p_Result;
        }

        #endregion
    }
}
