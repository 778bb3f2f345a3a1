/*
 * Defines an attached LayoutParent property that holds a FrameworkElement, registered with the
 * Inherits option so that a value set on one element is seen by every element below it in the tree
 * unless one sets its own.
 */
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class AdornerHelper
    {
        public static readonly DependencyProperty LayoutParentProperty =
      DependencyProperty.RegisterAttached(
          "LayoutParent",
          typeof(FrameworkElement),
          typeof(AdornerHelper),
          new FrameworkPropertyMetadata(null,FrameworkPropertyMetadataOptions.Inherits));

        public static FrameworkElement GetLayoutParent(DependencyObject obj)
        {
            // Returns null where no element up the tree has set a value.
            return (FrameworkElement)obj.GetValue(AdornerHelper.LayoutParentProperty);
        }

        public static void SetLayoutParent(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(AdornerHelper.LayoutParentProperty, value);
        }
    }
}
