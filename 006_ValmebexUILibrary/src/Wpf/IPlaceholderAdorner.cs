/*
 * Declares an adorner holding a settable AdornedPlaceholder over a read-only adorned element.
 */
using System.Windows;
using System.Windows.Controls;


namespace Valmebex.UILibrary.Wpf
{
    public interface IPlaceholderAdorner
    {
        AdornedPlaceholder Placeholder { get; set; }

        UIElement AdornedElement { get; }

    }
}
