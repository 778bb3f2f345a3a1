/*
 * TextBox that scrolls to its end when its text grows while AutoScrollToBottom is true, and also
 * whenever that property changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public class AutoScrollTextBox : TextBox
    {
        public bool AutoScrollToBottom
        {
            get { return (bool)GetValue(AutoScrollToBottomProperty); }
            set { SetValue(AutoScrollToBottomProperty, value); }
        }

        public static readonly DependencyProperty AutoScrollToBottomProperty = DependencyProperty.Register(
            "AutoScrollToBottom", typeof(bool), typeof(AutoScrollTextBox), new UIPropertyMetadata(true, OnAutoScrollToBottomChanged));

        /// <summary>
        /// Scrolls on any change of the property, including a change to false; the default of true
        /// means no scroll happens at construction.
        /// </summary>
        private static void OnAutoScrollToBottomChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AutoScrollTextBox p_TextBox = sender as AutoScrollTextBox;

            p_TextBox.ScrollToEnd();
        }

        /// <summary>
        /// Text length after the previous change, used to tell growth from deletion.
        /// </summary>
        private int m_LastLength = 0;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Equal or longer text scrolls, shorter text keeps the user's position: going from 10
            // to 12 characters scrolls, from 12 to 5 does not.
            if (AutoScrollToBottom && Text.Length >= m_LastLength) this.ScrollToEnd();
            m_LastLength = Text.Length;
        }


    }
}
