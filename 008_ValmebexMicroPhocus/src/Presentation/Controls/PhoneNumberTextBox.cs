/*
 * A text box that lets the user type only digits and a leading plus sign. Each non-empty text
 * change is checked by IsTextValid. Valid text is saved with its selection by Backup, and invalid
 * text is replaced by that saved copy through Revert, whose flag stops the restored text from
 * being checked again. Selection changes also refresh the saved copy.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    class PhoneNumberTextBox : TextBox
    {
        private string m_AllowedChars = "+0123456789";
        private int m_SelectionStart;
        private int m_SelectionLength;
        private string m_LastText = string.Empty;
        private bool m_HandleTextChanged = true;

        #region Constructor
        public PhoneNumberTextBox()
        {

        }
        #endregion

        #region Event handlers

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Empty text returns without a backup.
            if(string.IsNullOrEmpty(Text))
            {
                // Returning here leaves the saved copy as it was, so clearing the box is always
                // allowed.
                return;
            }
            if (!m_HandleTextChanged)
            {
                return;
            }

            if(IsTextValid())
            {
                Backup();
            }
            else
            {
                Revert();
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // This also runs while Revert restores the text, when it records the restored text and
            // selection.
            Backup();
        }
        #endregion

        private bool IsTextValid()
        {
            // A plus sign is allowed only at index 0, so "+12" passes while "1+2" fails.
            if(Text.LastIndexOf('+') > 0)
            {
                return false;
            }
            if (!Text.All((p) => m_AllowedChars.Contains(p)))
            {
                return false;
            }

            return true;
        }

        private void Backup()
        {
            m_LastText = Text;
            m_SelectionStart = SelectionStart;
            m_SelectionLength = SelectionLength;
        }

        private void Revert()
        {
            // With the flag cleared, OnTextChanged returns before validating the restored text.
            m_HandleTextChanged = false;
            Text = m_LastText;
            SelectionStart = m_SelectionStart;
            SelectionLength = m_SelectionLength;
            m_HandleTextChanged = true;
        }
    }
}
