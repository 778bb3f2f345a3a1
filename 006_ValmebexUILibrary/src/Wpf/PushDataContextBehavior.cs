/*
 * Copies the DataContext of the element this behavior is attached to onto a separate
 * TargetElement, as a one-way push rather than a binding. The copy runs on attach, whenever
 * TargetElement changes and whenever the attached element's DataContext changes, and it is skipped
 * while either side is null.
 */
using System.Windows.Interactivity;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class PushDataContextBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register("TargetElement", typeof(FrameworkElement), typeof(PushDataContextBehavior),
            new UIPropertyMetadata(null, TargetElementChanged));

        public FrameworkElement TargetElement
        {
            get { return (FrameworkElement)GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        private static void TargetElementChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            (sender as PushDataContextBehavior).PushDataContext();
        }

        private void PushDataContext()
        {
            // Setting TargetElement to null, or detaching, leaves the last pushed value on the
            // former target.
            if (TargetElement != null && AssociatedObject != null)
                TargetElement.DataContext = AssociatedObject.DataContext;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;

            // Covers a TargetElement set before attachment, when the change callback had no
            // AssociatedObject to read from.
            PushDataContext();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PushDataContext();
        }
    }
}
