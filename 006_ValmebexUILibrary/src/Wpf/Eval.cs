using System;
using Jint;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Evaluates the script expressions of <see cref="JScriptConverter"/>. The bound values are
    /// seen by the expression as the array "values", so "values[0] * 2" doubles the first one.
    /// </summary>
    public class Eval
    {
        /// <summary>
        /// Each call gets its own script engine, so nothing one expression defines reaches the
        /// next. Numbers come back as double, text as string, true/false as bool.
        /// </summary>
        public object Evaluate(string expression, object[] values)
        {
            Engine p_Engine = new Engine();
            p_Engine.SetValue("values", values ?? new object[0]);
            return p_Engine.Evaluate(expression).ToObject();
        }
    }
}
