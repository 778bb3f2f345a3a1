using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Input;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Basic User Control for time entry.  Controls entry for a valid DateTime only allowing
    /// the user to enter in what is allowed for the given FormatString.  Designed to be bound
    /// to a DateTime or similar container that can handle DateTime.  TwoWay binding is supported,
    /// but requires a bit of an adjustment to work properly.  TextChanged would need to be changed
    /// to update on LostFocus.  Time must be set in the XAML as Time="{Binding Time}".  You cannot use
    /// the setting in a style as with other controls.  Requires a .Net 3.5 or better.
    /// </summary>
    public class TimeTextBox : TextBox
    {
        /// <summary>
        /// Any change to Time, from a binding or from code, calls OnTimeChanged, which rewrites
        /// Text in the current FormatString.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time", typeof(DateTime), typeof(TimeTextBox), new UIPropertyMetadata(default(DateTime), OnTimeChanged));

        /// <summary>
        /// Actual time being entered.  Can't use Text for the type because
        /// Text has no way of knowing what type to use when doing the conversion.
        /// </summary>
        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        private static void OnTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeTextBox source = sender as TimeTextBox;
            source.TimeToText();
        }

        /// <summary>
        /// The default "HH:mm:ss" is a 24-hour time with seconds, so a quarter past two in the
        /// afternoon shows as "14:15:00".
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            "FormatString", typeof(String), typeof(TimeTextBox), new UIPropertyMetadata("HH:mm:ss", OnCustomFormatStringChanged));

        /// <summary>
        /// This allows you to set the style of formatting.  Just assign a valid string.
        /// ex.  "h:mm:ss tt"
        /// Other substrings can be used like " this convert 14 to ^2.
        /// </summary>
        public String FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        /// <summary>
        /// A new format only re-renders the stored Time. Text typed but not yet committed is
        /// overwritten, not reparsed.
        /// </summary>
        private static void OnCustomFormatStringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeTextBox source = sender as TimeTextBox;
            source.TimeToText();
        }

        private bool m_Converting = false;
        /// <summary>
        /// This is the last text known to parse. OnLostFocus puts it back when the current text
        /// does not parse.
        /// </summary>
        private String m_OriginalTest = String.Empty;

        /// <summary>
        /// Before any binding, this shows the default DateTime in the default format, "00:00:00".
        /// </summary>
        public TimeTextBox()
        {
            TimeToText();
        }

        /// <summary>
        /// Converts if posible and updates.
        /// </summary>
        /// <param name="newText"></param>
        /// <returns>true if conversion was successful</returns>
        private bool TextToTime(string newText)
        {
            m_Converting = true;
            DateTime d = new DateTime();
            // Extra whitespace before, after or inside the text is ignored, so " 14:15:00 "
            // parses. AssumeLocal marks the result as local time.
            DateTimeStyles st = DateTimeStyles.AllowLeadingWhite |
                DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal;
            try
            {
                // With a time-only format such as "HH:mm:ss", the parsed value takes the current
                // date for its date part.
                if (DateTime.TryParseExact(newText, FormatString, CultureInfo.CurrentCulture, st, out d))
                {
                    Time = d;
                    return true;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                //eat, just tells it can't parse yet.
            }
            m_Converting = false;
            return false;
        }

        /// <summary>
        /// Converts the contained Time to text.
        /// </summary>
        private void TimeToText()
        {
            m_Converting = true;
            if (FormatString != null)
            {
                // A null FormatString leaves Text and the fallback text as they were.
                Text = Time.ToString(this.FormatString);
                m_OriginalTest = Text;
            }
            m_Converting = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Base LostFocus handling runs only when the text parses. Otherwise the last good text
            // is restored.
            if (TextToTime(Text))
            {
                base.OnLostFocus(e);
                // When the parsed value equals the current Time, no change callback fires. Text
                // then keeps its typed form, and that form becomes the fallback.
                m_OriginalTest = Text;
            }
            else
            {
                Text = m_OriginalTest;
            }
        }

        /// <summary>
        /// These two can easily be changed to allow more inputs.  Just
        /// change when it allows a user to input a change.
        /// 
        /// this one is for keys like BakcSpace and Delete, which don't
        /// show up by PreviewTextInput.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string GetProposedText(KeyEventArgs e)
        {
            String test = Text;
            if (this.SelectionLength > 0)
                test = test.Remove(this.SelectionStart, this.SelectionLength);
            // Keys not listed here, and Backspace with the caret at the start and nothing
            // selected, return Text unchanged.
            switch (e.Key)
            {
                case Key.Delete:
                    if (Text.Length > 0)
                        return test.Remove(this.SelectionStart);
                    return test;
                case Key.Back:
                    if (this.SelectionLength > 0)
                        return test;
                    else if (this.SelectionStart > 0)
                        return Text.Remove(this.SelectionStart - 1);
                    break;
                case Key.Return:
                    return test.Insert(this.SelectionStart, Environment.NewLine);
                case Key.Space:
                    return test.Insert(this.SelectionStart, " ");
            }
            return Text;
        }

        /// <summary>
        /// Used to get the text that would be if the entry was allowed.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string GetProposedText(TextCompositionEventArgs e)
        {
            // The typed text replaces the selection. For Text "12:30" with "30" selected (start 3,
            // length 2), typing "4" gives "12:4".
            String test = Text;
            if (this.SelectionLength > 0)
                test = test.Remove(this.SelectionStart, this.SelectionLength);
            return test.Insert(this.SelectionStart, e.Text);
        }
    }
}
