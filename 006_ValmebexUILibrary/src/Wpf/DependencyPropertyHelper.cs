/*
 * Lists the dependency properties of an object by asking WPF's MarkupWriter for its markup form,
 * which holds the properties the markup writer would serialize. Each MarkupProperty is then
 * filtered. GetDependencyProperties keeps those backed by a DependencyProperty, and
 * GetAttachedProperties keeps those flagged as attached.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup.Primitives;
using System.Windows.Markup;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public static class DependencyPropertyHelper
    {
        public static List<DependencyProperty> GetDependencyProperties(object element)
        {
            List<DependencyProperty> propList = new List<DependencyProperty>();

            System.Windows.Markup.Primitives.MarkupObject markupObject = MarkupWriter.GetMarkupObjectFor(element);
            // A null markup object yields an empty list rather than an exception.
            if(markupObject != null)
            {
                foreach(System.Windows.Markup.Primitives.MarkupProperty mp in markupObject.Properties)
                {
                    // Plain CLR properties have no DependencyProperty and are skipped.
                    if(mp.DependencyProperty != null)
                    {
                        propList.Add(mp.DependencyProperty);
                    }
                }
            }

            return propList;
        }

        public static List<DependencyProperty> GetAttachedProperties(object element)
        {
            List<DependencyProperty> propList = new List<DependencyProperty>();
            System.Windows.Markup.Primitives.MarkupObject markupObject = MarkupWriter.GetMarkupObjectFor(element);
            if(markupObject != null)
            {
                foreach(System.Windows.Markup.Primitives.MarkupProperty mp in markupObject.Properties)
                {
                    // Filters on IsAttached alone, so a property such as Grid.Row set on the
                    // element is picked up here.
                    if(mp.IsAttached)
                    {
                        propList.Add(mp.DependencyProperty);
                    }
                }
            }
            return propList;
        }
    }
}
