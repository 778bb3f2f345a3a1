using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// The converter LambdaExtension gives a Binding: Forward converts the source value and
    /// Backward converts it back, each a lambda such as "x=&gt;x*2".
    /// </summary>
    public class SingleConverter : IValueConverter
    {
        private readonly string m_Forward;
        private readonly string m_Backward;
        private readonly IXamlTypeResolver m_TypeResolver;

        public SingleConverter(string forward, string backward, IXamlTypeResolver typeResolver)
        {
            m_Forward = forward;
            m_Backward = backward;
            m_TypeResolver = typeResolver;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DelegateConstructor.ConstructOperation(m_TypeResolver, m_Forward, value, targetType).DynamicInvoke(value);
        }

        /// <summary>
        /// Without a Backward lambda the binding cannot write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (m_Backward == null) throw new NotSupportedException();
            return DelegateConstructor.ConstructOperation(m_TypeResolver, m_Backward, value, targetType).DynamicInvoke(value);
        }
    }

    /// <summary>
    /// The converter LambdaExtension gives a MultiBinding: Forward takes one parameter per bound
    /// value, such as "a,b=&gt;a+b".
    /// </summary>
    public class MultiConverter : IMultiValueConverter
    {
        private readonly string m_Forward;
        private readonly string m_Backward;
        private readonly IXamlTypeResolver m_TypeResolver;

        public MultiConverter(string forward, string backward, IXamlTypeResolver typeResolver)
        {
            m_Forward = forward;
            m_Backward = backward;
            m_TypeResolver = typeResolver;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return DelegateConstructor.ConstructOperation(m_TypeResolver, m_Forward, values, targetType).DynamicInvoke(values);
        }

        /// <summary>
        /// The Backward lambda takes the target value and returns an object[], one element per
        /// bound value.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (m_Backward == null) throw new NotSupportedException();
            return (object[])DelegateConstructor.ConstructOperation(m_TypeResolver, m_Backward, value, typeof(object[])).DynamicInvoke(value);
        }
    }
}
