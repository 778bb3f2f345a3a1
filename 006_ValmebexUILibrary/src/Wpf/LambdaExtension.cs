/*
 * Lets XAML supply a converter written as lambda text. ProvideValue checks what kind of binding
 * the extension is set on and builds a single- or multi-value converter from the Forward and
 * Backward texts plus the XAML type resolver. DelegateConstructor turns such text into a compiled
 * delegate: it splits the parameter names off at "=>", types each parameter from the runtime type
 * of the matching value, and hands the body to System.Linq.Dynamic's ParseLambda before compiling
 * it.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Markup extension that supplies a lambda-based converter to a Binding or MultiBinding.
    /// Forward and Backward hold the lambda expressions used for converting in each direction.
    /// </summary>
    public class LambdaExtension : MarkupExtension
    {
        private string _Forward;
        public string Forward
        {
            get { return _Forward; }
            set { _Forward = value; }
        }

        private string _Backward;
        public string Backward
        {
            get { return _Backward; }
            set { _Backward = value; }
        }

        public LambdaExtension() { }

        public LambdaExtension(string forward) { Forward = forward; }

        public override object ProvideValue(IServiceProvider isp)
        {
            var provider = isp.GetService<IProvideValueTarget>();
            var typeResolver = isp.GetService<IXamlTypeResolver>();

            // The target object alone decides the converter kind; a plain Binding gets the
            // single-value converter.
            if (provider.TargetObject is System.Windows.Data.Binding)
            {
                return new SingleConverter(Forward, Backward, typeResolver);
            }
            else if (provider.TargetObject is System.Windows.Data.MultiBinding)
            {
                return new MultiConverter(Forward, Backward, typeResolver);
            }
            else if (provider.TargetObject is BindingExtension)
            {
                // A BindingExtension target is also given the multi-value converter.
                return new MultiConverter(Forward, Backward, typeResolver);
            }
            // Any other target, such as a property on an ordinary element, gets null.
            return null;
        }
    }

    internal class DelegateConstructor
    {
        public static Delegate ConstructOperation(IXamlTypeResolver typeResolver, string expression,
        object value, Type targetType)
        {
            // Wraps the one value in an array so both overloads share the parsing path below.
            return ConstructOperation(typeResolver, expression, new object[] { value }, targetType);
        }

        public static Delegate ConstructOperation(IXamlTypeResolver typeResolver, string expression,
        object[] values, Type targetType)
        {
            //Should look like *param1*=>*param1*+2
            int opIndex = expression.IndexOf("=>");
            // Text without the lambda operator is rejected before any parsing.
            if (opIndex < 0) throw new Exception("No lambda operator =>");

            // For "a, b=>a+b" the parameter text is "a, b", the names are "a" and " b", and the
            // body is "a+b".
            string parameters = expression.Substring(0, opIndex);
            string[] splitParameters = parameters.Split(',');
            string realExpression = expression.Substring(opIndex + 2);

            ParameterExpression[] pe = new ParameterExpression[splitParameters.Length];
            // There must be at least as many names as values, and names are trimmed, so " b"
            // becomes "b".
            for (int i = 0; i < values.Length; i++)
            {
                // Nulls are refused because each parameter's type is taken from the value itself.
                if (values[i] == null)
                    throw new Exception("Method parameters cannot be null.");

                // With values 3 and 4.5 and names "a, b", parameter a is typed Int32 and b is
                // typed Double.
                pe[i] = System.Linq.Expressions.Expression.Parameter(values[i].GetType(), splitParameters[i].Trim());
            }

            // Parsing and compiling happen anew on each call, so nothing is cached between
            // conversions.
            LambdaExpression delegateCreator = System.Linq.Dynamic.DynamicExpression.ParseLambda(typeResolver, pe, targetType, realExpression, values);
            return delegateCreator.Compile();
        }
    }
}
