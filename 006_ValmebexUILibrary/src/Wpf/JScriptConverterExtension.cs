/*
 * Markup extension that hands every XAML use the same static JScriptConverter, with TrapExceptions
 * left at its default of false.
 */
using System;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    public class JScriptConverterExtension : MarkupExtension
    {
        public JScriptConverterExtension()
        {
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return m_Converter;
        }

        private static JScriptConverter m_Converter = new JScriptConverter();
    }
}
