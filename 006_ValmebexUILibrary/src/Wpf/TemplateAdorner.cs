/*
 * Draws a ControlTemplate over an element in the adorner layer. It hosts a single Control whose
 * Template is set through the Template property and whose DataContext is bound to the adorned
 * element's. Measure and arrange pass straight to that child. After each arrange, the child's
 * RenderTransform is set from its position relative to the Placeholder, when one is set. The
 * adorned element is also exposed through IPlaceholderAdorner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// custom adorner with ContentTemplate
    /// </summary>
    public class TemplateAdorner : Adorner, IPlaceholderAdorner
    {
        /// <summary>
        /// The only visual child; it must exist before Template is assigned, because the Template
        /// setter writes through to it.
        /// </summary>
        Control m_Child = null;
        ControlTemplate m_Template = null;
        public ControlTemplate Template
        {
            get
            {
                return m_Template;
            }
            set
            {
                m_Template = value;
                m_Child.Template = value;
            }
        }

        private AdornedPlaceholder _Placeholder;
        public AdornedPlaceholder Placeholder
        {
            get { return _Placeholder; }
            set { _Placeholder = value; }
        }

        public TemplateAdorner(FrameworkElement adornedElement, ControlTemplate template) :
            base(adornedElement)
        {
            m_Child = new Control();
            Template = template;
            // Binding to the adorned element's DataContext makes the template's bindings follow
            // that element's data rather than the adorner's.
            m_Child.SetBinding(Control.DataContextProperty, new System.Windows.Data.Binding("DataContext")
            {
                Source = adornedElement
            });
            // Registering the child is what makes it render; VisualChildrenCount and
            // GetVisualChild report it as index 0.
            AddVisualChild(m_Child);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        /// <summary>
        /// Any index other than 0 throws IndexOutOfRangeException from the temporary array.
        /// </summary>
        protected override Visual GetVisualChild(int index) { return new Visual[] { m_Child }[index]; }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Child.Measure(constraint);
            // The adorner asks for exactly the child's desired size.
            return m_Child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Child.Arrange(new Rect(new Point(0, 0), finalSize));
            // Placement is recomputed on every arrange pass, after the child has its final
            // rectangle.
            UpdateLocation();
            return m_Child.RenderSize;
        }

        private void UpdateLocation()
        {
            // Without a Placeholder the child stays at the adorner's origin.
            if (Placeholder == null) return;

            // Maps the child's coordinates into the Placeholder's; as a RenderTransform it moves
            // the drawn template without affecting layout.
            Transform tr = (Transform)m_Child.TransformToDescendant(Placeholder);

            m_Child.RenderTransform = tr;
        }

        UIElement IPlaceholderAdorner.AdornedElement
        {
            get { return AdornedElement; }
        }
    }
}
