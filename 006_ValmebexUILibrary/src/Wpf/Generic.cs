/*
 * Adds a typed GetService extension that returns null when the provider returns null or another
 * type.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    public static class Generic
    {
        public static TService GetService<TService>(this IServiceProvider isp) where TService : class
        {
            return isp.GetService(typeof(TService)) as TService;
        }
    }
}
