/*
 * A text box bound to a TimeSpan Time, showing hours, minutes and seconds joined by the culture's
 * time separator. Each text edit is parsed with TimeSpan.TryParse. A successful parse updates
 * Time, while a failed one puts the formatted Time straight back into the box, keeping the caret
 * position. Leaving the box reformats the text from Time. m_HandleTextChanged marks writes made by
 * the control itself so OnTextChanged and OnTimeChanged skip them.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    class TimeTextBox : TextBox
    {
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(TimeTextBox), new PropertyMetadata(default(TimeSpan), OnTimeChanged));
        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
        private static void OnTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as TimeTextBox;
            // Skipped while TexttoTime is writing Time, so the text the user is typing is not
            // replaced by its formatted form.
            if (control.m_HandleTextChanged)
            {
                control.TimeToText();
            }
        }
        private string sep = string.Empty;
        private int m_SelectionStart;
        private int m_SelectionLength;
        private bool m_HandleTextChanged = true;

        public TimeTextBox()
        {
            // Read before TimeToText first formats the default Time of zero, so with a colon
            // separator the box starts at "00:00:00".
            sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            TimeToText();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (!m_HandleTextChanged)
            {
                return;
            }
            TexttoTime();
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            TexttoTime(true);
            // Typing is not reformatted, so the committed Time is shown formatted on leaving.
            TimeToText();
        }

        private void TexttoTime(bool revertOnFailure = false)
        {
            TimeSpan time;
            // Typing "1:2" sets Time to 1 hour 2 minutes while the text stays "1:2" until focus
            // leaves; a stray letter makes the formatted Time reappear at once.
            if (TimeSpan.TryParse(Text, out time))
            {
                m_HandleTextChanged = false;
                Time = time;
                m_HandleTextChanged = true;
            }
            else
            {
                TimeToText();
            }
        }

        private void TimeToText()
        {
            // Selection is saved before and restored after the text is replaced, so the caret
            // stays in place as long as the new text is long enough.
            m_SelectionStart = SelectionStart;
            m_SelectionLength = SelectionLength;

            m_HandleTextChanged = false;
            // The separator is escaped so the custom TimeSpan format treats it as a literal; hh
            // shows only the hours part, so 1.02:03:04 displays as "02:03:04".
            Text = Time.ToString(string.Format("hh\\{0}mm\\{0}ss", sep));
            SelectionStart = m_SelectionStart;
            SelectionLength = m_SelectionLength;
            m_HandleTextChanged = true;
        }
    }
}
