using System.Windows;
using System.ComponentModel;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Extension that helps some controls definately know if they are in design mode.  Basically
    /// caches the value so it's used when DesignerProperties.IsInDesignMode doesn't work.
    /// </summary>
    public static class DesignerHelper
    {
        private static bool? _isInDesignMode = null;

        /// <summary>
        /// DesignerProperties.IsInDesignModeProperty doesn't work with global resources, but if we use reflection with it, 
        /// we can get the default value and see if it needs to be set.
        /// See http://www.codeproject.com/Articles/18353/Design-Mode-for-WPF-applications-Part-I
        /// </summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                // This is computed once and cached for the rest of the process. Only the
                // property's default value for FrameworkElement is read, so no element instance is
                // needed.
                if (!_isInDesignMode.HasValue)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode = (bool)DependencyPropertyDescriptor
                        .FromProperty(prop, typeof(FrameworkElement))
                        .Metadata.DefaultValue;
                }
                return _isInDesignMode.Value;
            }
        }
    }
}
