/*
 * A WPF text box that accepts only decimal numbers in the current culture and keeps them in sync
 * with a two-way bindable Value. Each edit goes through OnTextChanged. If the text is valid, it is
 * parsed and clamped into m_TextValue and pushed to Value. If it is invalid, Revert restores the
 * last good text and selection saved by Backup. Typed text is reformatted and committed only when
 * focus leaves or Enter is released, while outside changes to Value are clamped to
 * MinValue..MaxValue and formatted at once. Boolean flags stop the text and value handlers from
 * re-entering each other.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    class NumericTextBox : TextBox
    {
        /// <summary>
        /// Digits only; IsTextValid appends the current culture's decimal separator and negative
        /// sign before checking characters.
        /// </summary>
        private string m_AllowedChars = "0123456789";
        /// <summary>
        /// Snapshot of the last accepted text and its selection, taken by Backup and restored by
        /// Revert.
        /// </summary>
        private int m_SelectionStart;
        private int m_SelectionLength;
        private string m_LastText = string.Empty;
        /// <summary>
        /// False while OnTextChanged or Revert runs, so text they assign is not validated again and
        /// SetText leaves it alone.
        /// </summary>
        private bool m_HandleTextChanged = true;
        /// <summary>
        /// Set during Revert so the selection changes raised while restoring do not overwrite the
        /// snapshot being restored.
        /// </summary>
        private bool m_IsReverting = false;
        /// <summary>
        /// Cleared while the control itself writes Value, so OnValueChanged does not clamp or
        /// reformat the text being typed.
        /// </summary>
        private bool m_HandleValueChanged = true;
        /// <summary>
        /// Last value parsed from valid text, already clamped; it is written to Value again on lost
        /// focus or Enter before the text is reformatted.
        /// </summary>
        private decimal m_TextValue;

        public static readonly DependencyProperty UseMinAndMaxProperty = DependencyProperty.Register("UseMinAndMax", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(true));
        public bool UseMinAndMax
        {
            get { return (bool)GetValue(UseMinAndMaxProperty); }
            set { SetValue(UseMinAndMaxProperty, value); }
        }
        public static readonly DependencyProperty SelectAllOnClickProperty = DependencyProperty.Register("SelectAllOnClick", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(false));
        [Category("Valmebex")]
        public bool SelectAllOnClick
        {
            get { return (bool)GetValue(SelectAllOnClickProperty); }
            set { SetValue(SelectAllOnClickProperty, value); }
        }
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(1000m));
        [Category("Common")]
        public decimal MaxValue
        {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(0m));
        [Category("Common")]
        public decimal MinValue
        {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericTextBox), new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        [Category]
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// A clamped value is written back with SetCurrentValue, which keeps any binding in place
        /// and re-enters this callback with an in-range value that then reaches the else branch.
        /// For example, with MaxValue 1000 a bound value of 1500 becomes 1000 and shows as "1000".
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var numBox = (NumericTextBox)sender;
            if(!numBox.m_HandleValueChanged)
            {
                return;
            }
            var value = (decimal)e.NewValue;
            var coerced = numBox.CoerceValue(ref value);
            if (coerced)
            {
                numBox.SetCurrentValue(ValueProperty, value);
            }
            else
            {
                numBox.m_HandleValueChanged = false;
                numBox.SetText(value);
                numBox.m_HandleValueChanged = true;
            }
        }
        public static readonly DependencyProperty NumberOfDecimalsProperty = DependencyProperty.Register("NumberOfDecimals", typeof(int), typeof(NumericTextBox), new PropertyMetadata(0));
        [Category("Common")]
        public int NumberOfDecimals
        {
            get { return (int)GetValue(NumberOfDecimalsProperty); }
            set { SetValue(NumberOfDecimalsProperty, value); }
        }

        #region Constructor
        public NumericTextBox()
        {
            LostFocus += NumericTextBox_LostFocus;
            GotFocus += NumericTextBox_GotFocus;
            // Shows the default Value of 0 as "0"; the Text assignment runs OnTextChanged, which
            // backs this text up as the first revert point.
            SetText(Value);
        }
        #endregion

        #region Event handlers

        void NumericTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus lets the first keystroke replace the whole number.
            SelectAll();
        }

        void NumericTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text is tolerated while typing, so leaving an empty box restores the last
            // non-empty snapshot instead.
            if (string.IsNullOrEmpty(Text))
            {
                Revert();
            }
            else
            {
                // m_TextValue is already clamped by IsTextValid, so typing 1500 with MaxValue 1000
                // commits 1000 and SetText then shows "1000".
                SetCurrentValue(ValueProperty, m_TextValue);
                SetText(Value);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Reacts to every release of Enter or Return.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(Text))
                {
                    Revert();
                }
                else
                {
                    SetCurrentValue(ValueProperty, m_TextValue);
                    SetText(Value);
                }
                // After committing, focus moves to the next control in tab order.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            base.OnKeyUp(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!m_HandleTextChanged)
            {
                return;
            }
            // The flag stays false until the end so that Revert and the Value write below do not
            // trigger nested validation.
            m_HandleTextChanged = false;
            decimal val;
            if (IsTextValid(out val))
            {
                // Backing up before storing the value makes this text the new revert point.
                Backup();
                m_TextValue = val;
                // OnValueChanged is muted so the text is not reformatted mid-edit; with a period
                // as separator, "1." stays as typed instead of turning into "1".
                m_HandleValueChanged = false;
                SetCurrentValue(ValueProperty, val);
                m_HandleValueChanged = true;
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                // Invalid non-empty text is replaced by the last accepted text and selection;
                // empty text falls through untouched so the box can be cleared while editing.
                Revert();
            }
            m_HandleTextChanged = true;
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Skipping empty text keeps the last non-empty snapshot for the reverts on lost focus
            // and Enter.
            if (!string.IsNullOrEmpty(Text))
            {
                Backup();
            }
        }
        #endregion

        /// <summary>
        /// Returns true for text acceptable mid-edit, with value holding its parsed and clamped
        /// number, or 0 for partial entries. A lone negative sign is valid so a negative number can
        /// be started. Text that decimal.TryParse accepts in the current culture skips the
        /// character checks. Other text passes only if any negative sign is at the start, the
        /// decimal separator occurs at most once and every character is a digit, separator or sign,
        /// as in "-." with a period separator, which yields 0.
        /// </summary>
        private bool IsTextValid(out decimal value)
        {
            var decSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var negSep = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            var allowedChars = m_AllowedChars + decSep + negSep;
            value = 0;
            if (Text == negSep)
            {
                return true;
            }
            if (string.IsNullOrEmpty(Text))
            {
                return false;
            }
            var valid = decimal.TryParse(Text, out value);
            if (!valid)
            {
                if (Text.LastIndexOf(negSep) > 0)
                {
                    return false;
                }
                if (Text.Where((p) => p.ToString() == decSep).Count() > 1)
                {
                    return false;
                }
                if (!Text.All((p) => allowedChars.Contains(p)))
                {
                    return false;
                }
            }
            // Clamping here keeps m_TextValue and Value inside MinValue..MaxValue, although the
            // text may still show the unclamped number until it is committed.
            CoerceValue(ref value);
            return true;
        }

        private void Backup()
        {
            if (m_IsReverting)
            {
                return;
            }
            m_LastText = Text;
            m_SelectionStart = SelectionStart;
            m_SelectionLength = SelectionLength;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {

            base.OnMouseUp(e);
            // Any mouse-button release over the box selects the whole text, including one ending a
            // drag selection.
            SelectAll();
        }

        private void Revert()
        {
            // The Text assignment below raises OnTextChanged and OnSelectionChanged; the two flags
            // keep them from validating the restored text or replacing the snapshot.
            m_HandleTextChanged = false;
            m_IsReverting = true;
            Text = m_LastText;
            SelectionStart = m_SelectionStart;
            SelectionLength = m_SelectionLength;
            m_IsReverting = false;
            m_HandleTextChanged = true;
        }

        private void SetText(decimal value)
        {
            // Skipped while a text change is being handled, so a Value change caused by typing
            // never overwrites what the user typed.
            if (!m_HandleTextChanged)
            {
                return;
            }
            // NumberOfDecimals sets how many optional decimal digits are shown; with 2, 3.14159
            // shows as "3.14" and 5 as "5".
            var text = value.ToString("0." + new string('#', NumberOfDecimals));
            Text = text;
            Backup();
        }

        /// <summary>
        /// Clamps val in place to MinValue..MaxValue and returns true only when it had to change;
        /// with the defaults 0..1000, 1500 becomes 1000 and -3 becomes 0.
        /// </summary>
        private bool CoerceValue(ref decimal val)
        {
            if (val > MaxValue)
            {
                val = MaxValue;
                return true;
            }
            else if (val < MinValue)
            {
                val = MinValue;
                return true;
            }
            return false;
        }
    }
}
