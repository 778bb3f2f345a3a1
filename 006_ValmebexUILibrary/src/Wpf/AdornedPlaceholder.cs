/*
 * Sizes a control to the element adorned by the nearest enclosing IPlaceholderAdorner and
 * registers itself as that adorner's Placeholder during arrange. The adorner is found by walking
 * up the visual tree on every access. Once one is found, SetBindings ties Width and Height to the
 * adorned element's actual size. Outside an adorner the control measures as a fixed 40 by 20.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    public class AdornedPlaceholder : Control
    {
        public IPlaceholderAdorner Adorner
        {
            get
            {
                Visual v = this;
                // The walk starts at this control itself and stops at the first match, giving null
                // when the root is passed without one.
                while (v != null && !(v is IPlaceholderAdorner))
                    v = (Visual)VisualTreeHelper.GetParent(v);

                return (IPlaceholderAdorner)v;
            }
        }

        public FrameworkElement AdornedElement
        {
            get 
            {
                SetBindings();
                if (this.Adorner == null)
                    return null; 
                return this.Adorner.AdornedElement as FrameworkElement;
            }
        }

        private bool m_BindingsSet = false;

        private void SetBindings()
        {
            if (this.Adorner != null && !m_BindingsSet)
            {
                // Set before the bindings are built because reading AdornedElement below calls
                // SetBindings again, and the flag stops that re-entry.
                m_BindingsSet = true;
                Binding b = new Binding("ActualWidth");
                b.Source = AdornedElement;
                // Width and Height fall back to 10 while the binding cannot get a value from the
                // adorned element.
                b.FallbackValue = 10;
                this.SetBinding(WidthProperty, b);

                b = new Binding("ActualHeight");
                b.Source = AdornedElement;
                b.FallbackValue = 10;
                this.SetBinding(HeightProperty, b);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (this.Adorner != null)
            {
                return base.MeasureOverride(constraint);
            }
            return new Size(40, 20);
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (this.Adorner != null)
            {
                Adorner.Placeholder = this;
                var element = this.AdornedElement;
                return base.ArrangeOverride(arrangeBounds);
            }
            return arrangeBounds;
        }
    }
}
