/*
 * A text box for entering a time of day, bound two-way to a DateTime Value. Typing is filtered
 * character by character against digits, the AM/PM letters and the culture's time separator.
 * Revert restores the last saved text and selection when a character is not allowed. Full parsing
 * happens only on lost focus: text that DateTime.TryParse accepts becomes the new Value and revert
 * point, and otherwise the saved text comes back. Changes to Value are shown as 24-hour "HH:mm:ss"
 * text through SetText.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    class TimePicker : TextBox
    {
        /// <summary>
        /// The DateTime.Now default is read once, when the property is registered, so every
        /// instance without a set value shares that same moment rather than its own creation time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(TimePicker), new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TimeChanged));

        [System.ComponentModel.Category("Common")]
        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void TimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker c = d as TimePicker;
            DateTime tempTime;
            // Value is turned into a string and parsed back with the current culture before being
            // shown; only its time part reaches the text.
            if (DateTime.TryParse(e.NewValue.ToString(), out tempTime))
            {
                c.SetText(tempTime);
            }
        }

        /// <summary>
        /// Last time parsed from the text on lost focus; SetText resets it to the default DateTime.
        /// </summary>
        DateTime m_time;
        private int m_SelectionStart;
        private int m_SelectionLength;
        /// <summary>
        /// Set while Revert runs so Backup does not record the text being restored.
        /// </summary>
        private bool IsReverting;
        private string m_LastText = string.Empty;
        /// <summary>
        /// Letters A, M and P in both cases let a 12-hour suffix be typed; the time separator is
        /// appended in isCharsOK.
        /// </summary>
        public string m_allowedChars = "0123456789AMPamp";
        /// <summary>
        /// Read once per instance from the culture that is current when the control is created.
        /// </summary>
        private string timeSeperator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
        private bool m_HandleTextChanged = true;


        #region Constructor
        public TimePicker()
        {
            // m_time is still the default DateTime here, so the box starts as "00:00:00".
            SetText(m_time);
        }
        #endregion

        #region Event handlers

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (string.IsNullOrEmpty(Text))
            {
                Revert();
            }
            else if (!IsTimeValid())
            {
                // Malformed text, such as digits with no separator in a form the culture cannot
                // parse, gets back the last saved text.
                Revert();
            }
            else
            {
                // Backing up first makes the committed text the new revert point.
                Backup();
                m_time = Convert.ToDateTime(Text);
                // Assigning Value runs TimeChanged, which rewrites the text in full form, so
                // "14:05" becomes "14:05:00"; the callback does not run if the time is unchanged.
                Value = m_time;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (!m_HandleTextChanged)
            {
                return;
            }

            m_HandleTextChanged = false;
            // Only the character set is checked while typing, so a partial time stays in the box
            // until focus leaves.
            if (!isCharsOK())
            {
                Revert();
            }

            m_HandleTextChanged = true;

        }
        #endregion
        private bool IsTimeValid()
        {
            DateTime dt;
            // A null provider makes the parse use the current culture.
            if (DateTime.TryParse(Text.ToString(), null, DateTimeStyles.None, out dt))
            {
                return true;
            }

            return false;
        }
        private void Backup()
        {
            if (IsReverting)
            {
                return;
            }

            m_SelectionStart = SelectionStart;
            m_SelectionLength = SelectionLength;
            m_LastText = Text;
        }

        private void Revert()
        {
            m_HandleTextChanged = false;
            IsReverting = true;
            Text = m_LastText;
            SelectionStart = m_SelectionStart;
            SelectionLength = m_SelectionLength;
            IsReverting = false;
            m_HandleTextChanged = true;
        }
        private bool isCharsOK()
        {
            var chars = m_allowedChars + timeSeperator;
            if (!Text.All((p) => chars.Contains(p)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Skipped while OnTextChanged or Revert is running. Formats value in 24-hour form, assigns
        /// it (which runs OnTextChanged and its character check) and saves it as the revert point.
        /// </summary>
        public void SetText(DateTime value)
        {
            if (!m_HandleTextChanged)
            {
                return;
            }
            m_time = new DateTime();
            

            var text = value.ToString("HH:mm:ss");
            Text = text;
            Backup();
            m_HandleTextChanged = true;
        }

    }
}
