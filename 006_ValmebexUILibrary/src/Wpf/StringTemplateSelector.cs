using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// A simple <c>DataTemplateSelector</c> which allows for a <c>string</c> type to be assigned a custom <c>DataTemplate</c>.
    /// </summary>
    public class StringTemplateSelector : DataTemplateSelector
    {
        private DataTemplate template;
        /// <summary>
        /// Gets or sets the <c>DataTemplate</c> to be used for the <c>string</c> type.
        /// </summary>
        public DataTemplate Template { get => template; set => template = value; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A custom template applies only to string items and only when Template is set; every
            // other case falls back to the base selector.
            if(item is string)
            {
                if (Template != null)
                    return Template;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
