using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Linq;

namespace Valmebex.MicroPhocus.Presentation
{
    /// <summary>
    /// Picks a data template by the item's runtime type from an ordered list of type/template
    /// pairs, falling back to the base selector when none applies.
    /// </summary>
    public class TypeBasedTemplateSelector : DataTemplateSelector
    {
        private IList<TypeSelectorPair> m_SelectorPairs = new List<TypeSelectorPair>();
        public IList<TypeSelectorPair> SelectorPairs
        {
            get
            {
                return m_SelectorPairs;
            }
            set
            {
                m_SelectorPairs = value;
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (SelectorPairs != null)
            {
                // The first matching pair wins, so list order matters. The test asks whether the
                // pair's type is assignable from the item's type, so a pair for a base type
                // also matches a derived item. A null item falls back to the base selector.
                var assignableTypePair = item == null ? null : SelectorPairs.FirstOrDefault((p) => p.Type != null && p.Type.IsAssignableFrom(item.GetType()));

                if(assignableTypePair != null)
                {
                    // A matching pair with no template falls through to the base selector rather
                    // than returning null.
                    if(assignableTypePair.Template != null)
                    {
                        return assignableTypePair.Template;
                    }
                }
            }

            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// Lets XAML put the template as the element's direct content.
    /// </summary>
    [ContentProperty("Template")]
    public class TypeSelectorPair
    {
        public System.Type Type { get; set; }
        public DataTemplate Template { get; set; }
    }
}
