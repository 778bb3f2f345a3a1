/*
 * Restricts a TextBox to a regex mask through attached properties. Setting Regex compiles the
 * pattern into the read-only RegexExpression and hooks shared static handlers for text input, key
 * presses, selection changes and pasting. Each handler builds the text the edit would produce,
 * through GetProposedText or GetProposedTextDelete, and cancels the edit when the compiled regex
 * does not match it. AllowEmpty lets Backspace or Delete clear the box even when an empty string
 * fails the mask. Setting Regex to null removes the handlers and the compiled expression.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Attached properties which restrict a TextBox's input to a regex mask.
    /// </summary>
    public class TextBoxMasking
    {
        /// <summary>
        /// One delegate instance per handler is shared by every masked TextBox, and each handler
        /// finds its box through the sender.
        /// </summary>
        private static TextCompositionEventHandler m_PreviewInputHandler = new TextCompositionEventHandler(textBox_PreviewTextInput);
        private static KeyEventHandler m_PreviewKeyDownHandler = new KeyEventHandler(textBox_PreviewKeyDown);
        private static RoutedEventHandler m_SelectionChangedHandler = new RoutedEventHandler(textBox_SelectionChanged);

        /// <summary>
        /// Defaults to false, so a deletion that empties the box is still tested against the mask.
        /// </summary>
        public static readonly DependencyProperty AllowEmptyProperty = 
            DependencyProperty.RegisterAttached(
            "AllowEmpty",
            typeof(bool),
            typeof(TextBoxMasking),
            new UIPropertyMetadata(false));

        public static bool GetAllowEmpty(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowEmptyProperty);
        }

        public static void SetAllowEmpty(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowEmptyProperty, value);
        }

        /// <summary>
        /// Registered read-only, so the compiled Regex can only be written through this key, which
        /// only SetRegexExpression uses.
        /// </summary>
        private static readonly DependencyPropertyKey _regexExpressionPropertyKey =
           DependencyProperty.RegisterAttachedReadOnly(
                "RegexExpression",
                typeof(Regex),
                typeof(TextBoxMasking),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Changing this string runs OnRegexChanged, which keeps the compiled expression and the
        /// event hooks in step with the pattern.
        /// </summary>
        public static readonly DependencyProperty RegexProperty =
            DependencyProperty.RegisterAttached(
                "Regex",
                typeof(string),
                typeof(TextBoxMasking),
                new FrameworkPropertyMetadata(
                   new PropertyChangedCallback(OnRegexChanged)));

        public static readonly DependencyProperty RegexExpressionProperty = _regexExpressionPropertyKey.DependencyProperty;

        #region RegexProperty Handling

        public static string GetRegex(TextBox textBox)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            return textBox.GetValue(RegexProperty) as string;
        }

        public static void SetRegex(TextBox textBox, string mask)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            textBox.SetValue(RegexProperty, mask);
        }
        #endregion

        #region RegexExpressionProperty Handling

        /// <summary>
        /// Returns null when no mask is set, and every handler treats null as letting the edit
        /// through unchecked.
        /// </summary>
        public static Regex GetRegexExpression(TextBox textBox)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            return textBox.GetValue(RegexExpressionProperty) as Regex;
        }

        private static void SetRegexExpression(TextBox textBox, Regex regex)
        {
            textBox.SetValue(_regexExpressionPropertyKey, regex);
        }
        #endregion

        private static void OnRegexChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = dependencyObject as TextBox;
            string pattern = e.NewValue as string;

            // Handlers are detached before anything else, so changing the pattern repeatedly never
            // leaves a box with the same handler attached twice.
            textBox.PreviewTextInput -= new TextCompositionEventHandler(textBox_PreviewTextInput);
            textBox.PreviewKeyDown -= new KeyEventHandler(textBox_PreviewKeyDown);
            textBox.SelectionChanged -= m_SelectionChangedHandler;
            DataObject.RemovePastingHandler(textBox, (DataObjectPastingEventHandler)Pasting);

            if (pattern == null)
            {
                // A null pattern clears both properties and leaves the box with no handlers, so
                // its input is no longer filtered.
                textBox.ClearValue(RegexProperty);
                textBox.ClearValue(_regexExpressionPropertyKey);
            }
            else
            {
                textBox.SetValue(RegexProperty, pattern);
                // IgnorePatternWhitespace makes whitespace in the pattern insignificant, so a
                // literal space in the mask must be escaped or written as a class such as [ ].
                SetRegexExpression(textBox, new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace));

                textBox.PreviewTextInput += m_PreviewInputHandler;
                textBox.PreviewKeyDown += m_PreviewKeyDownHandler;
                textBox.SelectionChanged += m_SelectionChangedHandler;
                DataObject.AddPastingHandler(textBox, (DataObjectPastingEventHandler)Pasting);
            }
        }

        private static void textBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        private static void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            Regex regex = GetRegexExpression(textBox);
            if (regex == null)
            {
                return;
            }

            string proposedText = GetProposedText(textBox, e.Text);
            // IsMatch succeeds on a match anywhere in the text, so a mask needs ^ and $ to
            // constrain the whole string; setting Handled drops the typed characters.
            if (!regex.IsMatch(proposedText))
            {
                e.Handled = true;
            } 
        }

        private static void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            Regex regex = GetRegexExpression(textBox);
            if (regex == null)
            {
                return;
            }
            string proposedText;
            // Space is tested here from the key event, by inserting one space at the caret just as
            // typed text is tested.
            if ((e.Key == Key.Space))
            {
                    proposedText = GetProposedText(textBox, " ");
                    if (!regex.IsMatch(proposedText))
                    {
                        e.Handled = true;
                    }
            }
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                    proposedText = GetProposedTextDelete(textBox, " ", e.Key);
                        // The check is skipped only when the deletion would leave the box empty
                        // and AllowEmpty is true; for example, deleting the last character of "5"
                        // under the mask ^\d+$ is allowed only with AllowEmpty set.
                        if (!String.IsNullOrEmpty(proposedText) || !((bool)textBox.GetValue(AllowEmptyProperty)))
                        {
                            if (!regex.IsMatch(proposedText))
                            {
                                e.Handled = true;
                            }
                        }
            }
        }

        //here we are maintaining the mask constraints for texts pasted into the textbox.
        private static void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            Regex regex = GetRegexExpression(textBox);

            if (regex == null)
            {
                return;
            }

            // Only string data can get through; it is tested as if typed at the caret, and any
            // other format cancels the paste outright.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = e.DataObject.GetData(typeof(String)) as String;
                String proposedText = GetProposedText(textBox, text);
                if (!regex.IsMatch(proposedText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }


        /// <summary>
        /// Gets what the text would look like if this newText was entered in.
        /// </summary>
        internal static string GetProposedText(TextBox textBox, string newText)
        {
            string text = textBox.Text;

            if (textBox.SelectionStart != -1)
            {
                // The selection is removed first, because typing replaces it; for example, "abcd"
                // with SelectionStart 1, SelectionLength 2 and the caret at 1, given "x", becomes
                // "ad" and then "axd".
                text = text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            }

            text = text.Insert(textBox.CaretIndex, newText);

            return text;
        }
        internal static string GetProposedTextDelete(TextBox textBox, string newText, Key pressedKey)
        {
            string text = textBox.Text;

            // A non-empty selection is removed as a whole whichever key was pressed; with no
            // selection only one character beside the caret goes.
            if (textBox.SelectionStart != -1)
            {
                //If we are deleting a region rather than one character
                if (textBox.SelectionLength > 0)
                {
                    text = text.Remove(textBox.SelectionStart, textBox.SelectionLength);
                }
                else //If only deleting one character
                {
                    switch (pressedKey)
                    {
                        //Text to the right of cursor is deleted
                        case Key.Delete:
                            // At the end of the text nothing lies to the right, so the text stays
                            // as it is; for example, "abc" with SelectionStart 3 tests 4 <= 3,
                            // which fails.
                            if ((textBox.SelectionStart + 1) <= textBox.Text.Length)
                                text = text.Remove(textBox.SelectionStart, 1);
                            break;

                        //Text to the left of Catet is deleted
                        case Key.Back:
                            // At the start nothing lies to the left; for example, "abc" with
                            // SelectionStart 1 removes index 0 and gives "bc".
                            if (textBox.SelectionStart > 0)
                                text = text.Remove(textBox.SelectionStart - 1, 1);
                            break;
                    }
                }
            }

            // With no selection, any key other than Back or Delete returns the text unchanged.
            return text;
        } 
    }
}
