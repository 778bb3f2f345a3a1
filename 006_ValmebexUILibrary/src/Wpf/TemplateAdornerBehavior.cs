/*
 * Overlays an attached FrameworkElement with a TemplateAdorner built from the element and the
 * Template property. On attach, the adorner is added to the element's adorner layer, and if no
 * layer exists yet the attempt is requeued until one does. On detach, the same adorner instance is
 * removed from the layer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace Valmebex.UILibrary.Wpf
{
    public class TemplateAdornerBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(TemplateAdornerBehavior), new UIPropertyMetadata(null));

        public ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        TemplateAdorner m_Adorner = null;
        /// <summary>
        /// The adorner is created once, on first read, so later changes to Template do not reach an
        /// existing adorner.
        /// </summary>
        public TemplateAdorner Adorner
        {
            get
            {
                if (m_Adorner == null)
                    m_Adorner = new TemplateAdorner(AssociatedObject, Template);
                return m_Adorner;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AttachAdorner();
        }

        private void AttachAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(AssociatedObject);

            if (layer != null)
            {
                layer.Add(Adorner);
            }
            else
            {
                // The attempt is requeued at Loaded priority and repeats each time no layer is
                // found.
                Dispatcher.BeginInvoke(new Action(AttachAdorner), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // The layer is looked up again here rather than stored, and it may differ from the one
            // used on attach.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(AssociatedObject);

            if (layer != null)
                layer.Remove(m_Adorner);
        }
    }
}
