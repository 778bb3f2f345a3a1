/*
 * Declares a lookless WPF control whose default style is looked up by the ComboButton type rather
 * than Control.
 */
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public class ComboButton : Control
    {
        static ComboButton()
        {
            // Without this override the control would use Control's style and render with no
            // template of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboButton), new FrameworkPropertyMetadata(typeof(ComboButton)));
        }    
    }


}
