/*
 * Tests the two kinds of expression evaluation behind the library's converters. The first is Eval,
 * which runs script text against the bound values, exposed as values[i]. The second is
 * DelegateConstructor.ConstructOperation, which turns "names=>body" text into a delegate, reached
 * through reflection by Construct. The lambda tests check how parameters are named and which
 * inputs throw.
 */
using System;
using System.Reflection;
using System.Windows.Markup;
using Valmebex.UILibrary.Wpf;
using Xunit;

namespace MicroPhocus.Tests.UILibrary
{
    /// <summary>
    /// What JScriptConverter and LambdaExtension's converters evaluate. The converters themselves
    /// implement WPF interfaces that Mono lacks, so their evaluation is followed one level down.
    /// </summary>
    public class ExpressionTests
    {
        [Fact]
        public void ScriptExpression_SeesTheBoundValuesAsValues()
        {
            var eval = new Eval();

            // Script arithmetic yields a double: 3 * 2 must equal 6.0, not the int 6.
            Assert.Equal(6.0, eval.Evaluate("values[0] * 2", new object[] { 3 }));
            Assert.Equal("ab", eval.Evaluate("values[0] + values[1]", new object[] { "a", "b" }));
            Assert.Equal(true, eval.Evaluate("values[0] > values[1]", new object[] { 5, 4 }));
        }

        /// <summary>
        /// DelegateConstructor is internal; it is reached by reflection, because Mono cannot read
        /// the library's InternalsVisibleTo beside its PresentationFramework ThemeInfo attribute.
        /// </summary>
        private static Delegate Construct(string expression, object[] values, Type targetType)
        {
            MethodInfo method = typeof(LambdaExtension).Assembly.GetType("Valmebex.UILibrary.Wpf.DelegateConstructor")
                .GetMethod("ConstructOperation", new[] { typeof(IXamlTypeResolver), typeof(string), typeof(object[]), typeof(Type) });
            try
            {
                // The first null is the target for a static method, and the second is the
                // IXamlTypeResolver argument, which these tests leave unset.
                return (Delegate)method.Invoke(null, new object[] { null, expression, values, targetType });
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets Assert.Throws<Exception>, which matches the
                // exact type, see the method's own exception and message instead of the reflection
                // wrapper.
                throw e.InnerException;
            }
        }

        [Fact]
        public void Lambda_NamesItsParametersBeforeTheArrow()
        {
            // The names before => become the delegate's parameters in order, so invoking with 2
            // and 3 binds a=2 and b=3 and returns 5.
            Delegate add = Construct("a,b=>a+b", new object[] { 2, 3 }, typeof(int));
            Delegate scale = Construct("x=>x*1.5", new object[] { 4.0 }, typeof(double));

            Assert.Equal(5, add.DynamicInvoke(2, 3));
            Assert.Equal(6.0, scale.DynamicInvoke(4.0));
        }

        [Fact]
        public void Lambda_WithoutArrowOrWithNullValue_Throws()
        {
            Assert.Equal("No lambda operator =>",
                Assert.Throws<Exception>(() => Construct("a+b", new object[] { 1 }, typeof(int))).Message);
            // A null among the values must also throw, even with a valid arrow.
            Assert.Throws<Exception>(() => Construct("a=>a", new object[] { null }, typeof(object)));
        }

        [Fact]
        public void Lambda_AllowsASpaceAfterTheCommaBetweenNames()
        {
            // Same result as "a,b=>a+b": a space after the comma must not change the parameter
            // names.
            Delegate add = Construct("a, b=>a+b", new object[] { 2, 3 }, typeof(int));

            Assert.Equal(5, add.DynamicInvoke(2, 3));
        }
    }
}
