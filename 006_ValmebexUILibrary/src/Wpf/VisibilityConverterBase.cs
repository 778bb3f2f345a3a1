using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public abstract class VisibilityConverterBase : ConverterBase
    {

        public VisibilityConverterBase()
        {
            // Not starts false, so output is not inverted unless it is set.
            this.Not = false;
        }

        /// <summary>
        /// Hidden keeps the element's layout space, while Collapsed gives it up.
        /// </summary>
        private bool _HideInsteadOfCollapse;
        /// <summary>
        /// If true, will hide the object rather than collapse it.
        /// </summary>
        public bool HideInsteadOfCollapse
        {
            get { return _HideInsteadOfCollapse; }
            set { _HideInsteadOfCollapse = value; }
        }

        /// <summary>
        /// Simple conversion from value to Visibility
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private Visibility GetVisibility(bool val)
        {
            // This copy always collapses. Derived converters use their own copy that honours
            // HideInsteadOfCollapse.
            if (val)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }
    }
}
