/*
 * A text box for positive decimal numbers. A keystroke filter admits digits, one decimal separator
 * and a few control keys, and only if the resulting text still parses. Range checks run on every
 * user edit and on leaving the field, and show an error icon with a message built from the
 * quantity, bound and units. Restrict clamps and rounds the text. Parsing uses LanguageFormat's
 * fixed format, while keystrokes are checked against the current UI culture's separator.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using VelsaTra;

namespace Valmebex.CommonStuff
{
    public class ValmebexNumericEntryField : TextBox
    {
        private string m_Quantity;
        private string m_Units;
        private char m_LastChar;
        /// <summary>
        /// Cleared while Restrict writes Text, so the TextChanged it causes does not run
        /// ValidateRange again.
        /// </summary>
        private bool m_bUserEntry = true;
        private ErrorProvider m_ErrorProvider = new ErrorProvider();

        /// <summary>
        /// Until Initialise is called the range is the whole double range, so no value is reported
        /// out of range.
        /// </summary>
        private double m_Max = double.MaxValue;
        private double m_Min = double.MinValue;

        /// <summary>
        /// Restrict rounds to this many places; nothing here changes it, so 3.46 becomes 3.5.
        /// </summary>
        private int m_NoOfDecimalPlaces = 1;

        public ValmebexNumericEntryField()
        {
            this.Leave += OnLeave;
            this.TextChanged += OnTextChanged;
            this.KeyPress += OnKeyPress;
            this.Disposed += OnDispose;
        }

        /// <summary>
        /// Note the argument order: max comes before min. Quantity and units are used only in the
        /// error messages.
        /// </summary>
        public void Initialise(string quantity, string units, double max, double min)
        {
            m_Quantity = quantity;
            m_Units = units;
            m_Max = max;
            m_Min = min;
        }

        public void Initialise(double max, double min)
        {
            m_Max = max;
            m_Min = min;
        }

        /// <summary>
        /// Empty or unparseable text returns the minimum, not an error.
        /// </summary>
        public double GetValue()
        {
            double value = m_Min;

            try
            {
                value = double.Parse(this.Text, new LanguageFormat().NumberFormat);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return value;
        }

        /// <summary>
        /// Example with max 10 and min 0: "12.3" becomes "10" and "3.46" becomes "3.5". Empty text
        /// parses as the minimum, so the field is filled with "0".
        /// </summary>
        public void Restrict()
        {
            m_bUserEntry = false;

            double value = m_Min;

            try
            {
                value = double.Parse(this.Text, new LanguageFormat().NumberFormat);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            if (value > m_Max)
            {
                this.Text = m_Max.ToString();
            }
            else if (value < m_Min)
            {
                this.Text = m_Min.ToString();
            }
            else
            {
                value = Math.Round(value, m_NoOfDecimalPlaces);
                this.Text = value.ToString();
            }

            m_bUserEntry = true;
            // The text is now inside the range, so any earlier error icon is removed.
            m_ErrorProvider.SetError(this, "");
        }

        /// <summary>
        /// True while the entry is incomplete, either empty or just after a decimal separator was
        /// typed (as in "3."), so callers can skip acting on it.
        /// </summary>
        public bool DoNotHandle()
        {
            return new string(m_LastChar, 1) == Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator || this.Text == "";
        }

        private void OnDispose(object sender, EventArgs e)
        {
            this.Leave -= OnLeave;
            this.TextChanged -= OnTextChanged;
            this.KeyPress -= OnKeyPress;
        }

        private void OnLeave(object sender, EventArgs e)
        {
            ValidateRange();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            if (m_bUserEntry)
            {
                ValidateRange();
            }
        }

        private void OnKeyPress(Object sender, KeyPressEventArgs e)
        {
            // Save the keystroke
            m_LastChar = e.KeyChar;

            // Validate the keystroke
            bool handle = IsPositiveDecimalKeyStroke(this.Text, e);
            // Setting Handled stops the character from reaching the text box.
            e.Handled = !handle;
        }

        /// <summary>
        /// Text that cannot be parsed counts as the minimum, so it shows no error as long as min
        /// does not exceed max.
        /// </summary>
        private void ValidateRange()
        {
            double value = m_Min;

            try
            {
                value = double.Parse(this.Text, new LanguageFormat().NumberFormat);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            if (value > m_Max)
            {
                m_ErrorProvider.SetError(this, m_Quantity + " " + Language.srMustBeLessThan + " " + m_Max.ToString() + " " + m_Units + ".");
            }
            else if (value < m_Min)
            {
                m_ErrorProvider.SetError(this, m_Quantity + " " + Language.srMustBeGreaterThan + " " + m_Min.ToString() + " " + m_Units + ".");
            }
            else
            {
                m_ErrorProvider.SetError(this, "");
            }
        }

        /// <summary>
        /// No minus key is allowed, so negative values cannot be typed.
        /// </summary>
        private bool IsPositiveDecimalKeyStroke(string contents, KeyPressEventArgs e)
        {
            // digits, backspace and the copy, paste, cut and undo control keys are allowed;
            // only allow one decimal point and don't allow it as the first character
            bool handle = !(!char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back && e.KeyChar != (char)Keys.Cancel && e.KeyChar != '\x0016' && e.KeyChar != '\x0018' && e.KeyChar != '\x001A')
                || (new string(e.KeyChar, 1) == Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator && contents.IndexOf(Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator) <= 0 && !contents.StartsWith(Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator));

            // Trial-parse the text as it would be after the key, so a key is kept only if the
            // result is still a number: "12" plus '.' gives "12.", which passes, while "" plus '.'
            // gives ".", which fails and is rejected.
            if (handle == true)
            {
                // Test cases: "-", "+", "-+", "+-", "++", "","--" and "-."
                try
                {
                    // Append the key to the contents
                    if (char.IsDigit(e.KeyChar) || new string(e.KeyChar, 1) == Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator)
                    {
                        // The key is appended at the end, whatever the caret position or
                        // selection.
                        contents += e.KeyChar;
                    }

                    // Backspace and the control keys leave contents unchanged, and empty contents
                    // skip the parse, so clearing the field is always allowed.
                    if (contents != "")
                        double.Parse(contents, new LanguageFormat().NumberFormat);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    handle = false;
                }
            }

            return handle;
        }
    }
}
