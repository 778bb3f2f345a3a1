using System.Windows.Controls;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Key identifies which button was pressed; it can be any object and has no default.
    /// </summary>
    public class DialogButton : Button
    {
        /// <summary>
        /// Gets or sets the info of this dialog button.
        /// </summary>
        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Identifies the Key DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(object), typeof(DialogButton));
    }
}
