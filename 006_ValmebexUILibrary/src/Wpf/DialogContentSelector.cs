/*
 * Picks a data template for dialog content. A string item gets the DialogTextContentTemplate
 * resource, looked up from its ContentPresenter. Any other item, or a string when that resource is
 * missing or not a DataTemplate, falls back to the base selector.
 */
using System.Windows.Controls;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class DialogContentSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is string)
            {
                var resource = (container as ContentPresenter).TryFindResource("DialogTextContentTemplate");

                if (resource != null && resource is DataTemplate)
                    return resource as DataTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
