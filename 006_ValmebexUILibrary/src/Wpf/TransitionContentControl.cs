/*
 * TransitionContentControl keeps the replaced content in OldContent and raises a bubbling
 * ContentChanged event each time its content changes. MaskedTextBox restricts typing to a
 * MaskedTextProvider mask. Every edit builds a fresh provider from Mask and the current Text and
 * applies the change to it. RefreshText then writes the display string back, moves the caret and
 * refreshes TextWithoutPrompt. TextWithoutPrompt is two-way by default and flows both ways,
 * guarded by m_UpdatingPromptlessText; with an empty mask the box acts as a plain TextBox that
 * mirrors Text into TextWithoutPrompt.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.UILibrary.Wpf
{
    public class TransitionContentControl : System.Windows.Controls.ContentControl
    {
        public event RoutedEventHandler ContentChanged
        {
            add { this.AddHandler(ContentChangedEvent, value); }
            remove { this.RemoveHandler(ContentChangedEvent, value); }
        }

        public object OldContent
        {
            get { return GetValue(OldContentProperty); }
            set { SetValue(OldContentProperty, value); }
        }

        static TransitionContentControl()
        {
            // Bubbling, so handlers on ancestor elements also receive ContentChanged.
            ContentChangedEvent = EventManager.RegisterRoutedEvent("ContentChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TransitionContentControl));
            OldContentProperty = DependencyProperty.Register("OldContent", typeof(object), typeof(TransitionContentControl), new UIPropertyMetadata(null));
            // Points the default style key at this type, so the theme style defined for
            // TransitionContentControl is used instead of the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransitionContentControl), new FrameworkPropertyMetadata(typeof(TransitionContentControl)));
        }

        public TransitionContentControl()
            : base()
        {
        }

        public static readonly RoutedEvent ContentChangedEvent;
        public static readonly DependencyProperty OldContentProperty;
        /// <summary>
        /// Holds the last replaced content weakly, so this field does not keep it alive.
        /// </summary>
        private WeakReference m_PreviousContent = null;

        /// <summary>
        /// OldContent is set and ContentChanged raised before base.OnContentChanged runs, so
        /// handlers already see the old content.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            m_PreviousContent = new WeakReference(oldContent);
            OldContent = oldContent;

            var ev = new RoutedEventArgs(ContentChangedEvent);
            this.RaiseEvent(ev);

            base.OnContentChanged(oldContent, newContent);
        }
    }

    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox),
            new PropertyMetadata("", new PropertyChangedCallback(MaskChanged)));

        /// <summary>
        /// Shares MaskChanged with Mask, so changing the prompt character also reformats the
        /// displayed text.
        /// </summary>
        public static readonly DependencyProperty PromptCharacterProperty =
            DependencyProperty.Register("PromptCharacter", typeof(char), typeof(MaskedTextBox),
            new PropertyMetadata('_', new PropertyChangedCallback(MaskChanged)));

        /// <summary>
        /// Read only by MaskChanged: when false, a new mask does not reformat the existing Text.
        /// </summary>
        public static readonly DependencyProperty ApplyMaskOnChangeProperty =
        DependencyProperty.Register("ApplyMaskOnChange", typeof(bool), typeof(MaskedTextBox),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Coerced from Text while m_UpdatingPromptlessText is set; a value set from outside
        /// reaches TextWithoutPromptChanged and is loaded into the mask.
        /// </summary>
        public static readonly DependencyProperty TextWithoutPromptProperty =
            DependencyProperty.Register("TextWithoutPrompt", typeof(string), typeof(MaskedTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TextWithoutPromptChanged), new CoerceValueCallback(TextWithoutPromptCoerce)));

        /// <summary>
        /// Provider text with literals and without prompts, saved by each RefreshText and put back
        /// into Text when the mask is cleared.
        /// </summary>
        private string m_LastMaskText = string.Empty;
        private bool m_MaskEmpty = true;
        /// <summary>
        /// Set while RefreshText or OnTextChanged coerces TextWithoutPrompt from Text, so the
        /// changed callback does not push the value back into a provider and re-enter RefreshText.
        /// </summary>
        private bool m_UpdatingPromptlessText = false;

        /// <summary>
        /// Runs for both Mask and PromptCharacter changes; the provider is built from the current
        /// Text, so the existing characters are parsed again under the new mask.
        /// </summary>
        private static void MaskChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var me = (MaskedTextBox) sender;
            me.m_MaskEmpty = string.IsNullOrEmpty(me.Mask);

            if (!me.m_MaskEmpty)
            {
                var maskProvider = me.GetMaskProvider();

                if (me.ApplyMaskOnChange)
                {
                    me.RefreshText(maskProvider, 0);
                }
            }
            else
            {
                // When the mask is deleted, we need to update
                // the displayed text, since nothing else does.
                me.Text = me.m_LastMaskText;
            }
        }

        public bool ApplyMaskOnChange
        {
            get
            {
                return (bool)GetValue(ApplyMaskOnChangeProperty);
            }
            set
            {
                SetValue(ApplyMaskOnChangeProperty, value);
            }
        }

        public string TextWithoutPrompt
        {
            get { return (string)GetValue(TextWithoutPromptProperty); }
            set { SetValue(TextWithoutPromptProperty, value); }
        }

        /// <summary>
        /// While m_UpdatingPromptlessText is set, coercion derives the value from the current Text:
        /// Text itself with no mask, otherwise the provider string without prompt characters. A value
        /// set from outside is kept as given.
        /// </summary>
        private static object TextWithoutPromptCoerce(DependencyObject sender, object value)
        {
            var me = (MaskedTextBox) sender;

            if (!me.m_UpdatingPromptlessText)
                return value;

            if (me.m_MaskEmpty)
                return me.Text;

            var maskProvider = me.GetMaskProvider();
            return maskProvider.ToString();
        }

        private static void TextWithoutPromptChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var me = (MaskedTextBox) sender;

            if (me.m_UpdatingPromptlessText)
                return;

            // Recomputed from Mask here instead of relying on the cached flag.
            me.m_MaskEmpty = string.IsNullOrEmpty(me.Mask);

            if (!me.m_MaskEmpty)
            {
                string s = (string)args.NewValue;
                var maskProvider = me.GetMaskProvider();
                // Set replaces the content, loaded from the old Text, with the incoming value
                // before it is shown.
                maskProvider.Set(s);
                me.RefreshText(maskProvider, 0);
            }
            else
            {
                me.Text = (string)args.NewValue;
            }
        }

        public string Mask
        {
            get
            {
                return (string)GetValue(MaskProperty);
            }
            set
            {
                SetValue(MaskProperty, value);
            }
        }

        public char PromptCharacter
        {
            get
            {
                return (char)GetValue(PromptCharacterProperty);
            }
            set
            {
                SetValue(PromptCharacterProperty, value);
            }
        }

        /// <summary>
        /// Built from the current Text, so it reports whether every required position is filled in
        /// what is shown now.
        /// </summary>
        public bool MaskCompleted
        {
            get
            {
                var maskProvider = GetMaskProvider();
                return maskProvider.MaskCompleted;
            }
        }

        /// <summary>
        /// Cancelling every paste, even with no mask, means text only arrives through
        /// OnPreviewTextInput and OnPreviewKeyDown, where each character is checked.
        /// </summary>
        public MaskedTextBox() : base()
        {
            // prevent pasting
            System.Windows.DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler((object o, DataObjectPastingEventArgs e) =>
                {
                    e.CancelCommand();
                }));
        }

        /// <summary>
        /// Returns a new provider on each call, loaded from the current Text as displayed; nothing
        /// is cached between edits.
        /// </summary>
        private System.ComponentModel.MaskedTextProvider GetMaskProvider(string mask)
        {
            var maskProvider = new System.ComponentModel.MaskedTextProvider(mask);
            maskProvider.PromptChar = PromptCharacter;
            int dummy;
            System.ComponentModel.MaskedTextResultHint hint;
            maskProvider.VerifyString(Text, out dummy, out hint);
            maskProvider.Set(Text);
            return maskProvider;
        }

        private System.ComponentModel.MaskedTextProvider GetMaskProvider()
        {
            return GetMaskProvider(Mask);
        }


        private void RefreshText(System.ComponentModel.MaskedTextProvider maskProvider, int pos)
        {
            // A negative position, as when Backspace finds no editable slot, is clamped to 0.
            if (pos < 0) pos = 0;

            Text = maskProvider.ToDisplayString();

            // Example: with mask 000-00 and pos 3, the literal dash, the caret jumps to 4; -1
            // means no editable slot at or after pos, so the caret stays at pos.
            var nextPos = GetNextEditablePosition(pos);
            if (nextPos == -1)
                SelectionStart = pos;
            else
                SelectionStart = nextPos;

            // prevent mask from overriding current value
            // since we're quetly removing the prompt char as we don't need them anymore
            m_UpdatingPromptlessText = true;
            // With the flag set, the coercion derives TextWithoutPrompt from the new Text and the
            // changed callback returns early instead of loading the value back.
            CoerceValue(TextWithoutPromptProperty);
            m_UpdatingPromptlessText = false;

            // ToString(false, true) keeps literals and drops prompts; MaskChanged restores this
            // text when the mask is removed.
            m_LastMaskText = maskProvider.ToString(false, true);
        }

        private int GetNextEditablePosition(int selectionStart)
        {
            var maskProvider = GetMaskProvider();
            int pos = maskProvider.FindEditPositionFrom(selectionStart, true);
            return pos;
        }

        private int GetPreviousEditablePosition(int selectionStart)
        {
            var maskProvider = GetMaskProvider();
            int pos = maskProvider.FindEditPositionFrom(selectionStart, false);
            return pos;
        }

        /// <summary>
        /// Returns false only when pos is not an edit position or the provider refuses the edit,
        /// which stops OnPreviewTextInput; a character the mask rejects at pos changes nothing and
        /// still returns true.
        /// </summary>
        private bool AddCharacter(char c, int pos, out int newPos)
        {
            var maskProvider = GetMaskProvider();
            newPos = pos;

            if (!maskProvider.IsEditPosition(pos))
                return false;

            System.ComponentModel.MaskedTextResultHint hint;
            int testPos = 0;
            if (maskProvider.VerifyChar(c, pos, out hint))
            {
                if (SelectionLength > 0)
                {
                    // A selection is overwritten: the character replaces the range from pos to pos
                    // + SelectionLength - 1.
                    if (!maskProvider.Replace(c, pos, pos + SelectionLength - 1, out testPos, out hint))
                    { return false;}
                }
                else if (Keyboard.IsKeyToggled(Key.Insert) || maskProvider.MaskFull)
                {
                    // Insert mode or a full mask overwrites the slot at pos; otherwise InsertAt
                    // below shifts later characters right.
                    if (!maskProvider.Replace(c, pos))
                    { return false;}
                }
                else
                {
                    if (!maskProvider.InsertAt(c, pos))
                    { return false; }
                }

                // The caret goes one past the edited slot, and RefreshText then moves it on to the
                // next editable slot, skipping literals.
                newPos += +1;
                RefreshText(maskProvider, newPos);
            }

            return true;
        }

        /// <summary>
        /// RemoveAt deletes the character at pos and shifts later characters left; its result is
        /// not checked and the method returns true.
        /// </summary>
        private bool Remove(int pos)
        {
            var maskProvider = GetMaskProvider();
            maskProvider.RemoveAt(pos);

            RefreshText(maskProvider, pos);
            return true;
        }

        private bool RemoveRange(int startPos, int length)
        {
            var maskProvider = GetMaskProvider();
            // The end index is inclusive: start 2 with length 3 removes positions 2 to 4.
            maskProvider.RemoveAt(startPos, startPos + length - 1);

            RefreshText(maskProvider, startPos);
            return true;
        }

        /// <summary>
        /// True only when the mask is not full, an unassigned edit slot exists at or after pos, an
        /// edit slot exists at or before pos, and the character shown at that earlier slot would be
        /// valid at the unassigned one.
        /// </summary>
        private bool CanInsert(int pos)
        {
            var maskProvider = GetMaskProvider();

            if (maskProvider.MaskFull)
                return false;

            var nextPos = maskProvider.FindUnassignedEditPositionFrom(pos, true);
            if (nextPos != -1)
            {
                var prevPos = GetPreviousEditablePosition(pos);
                if (prevPos != -1)
                {
                    System.ComponentModel.MaskedTextResultHint hint;
                    if (maskProvider.VerifyChar(maskProvider.ToDisplayString()[prevPos], nextPos, out hint))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (m_MaskEmpty)
            {
                base.OnPreviewTextInput(e);
                // The flag is clear here, so this coercion keeps the current value; Text is
                // mirrored later, in OnTextChanged.
                CoerceValue(TextWithoutPromptProperty);
                return;
            }

            int newPos;

            // Each AddCharacter moves SelectionStart through RefreshText, so input of several
            // characters fills consecutive editable slots; the first refused character drops the
            // rest.
            foreach (char c in e.Text)
            {
                if (!AddCharacter(c, SelectionStart, out newPos))
                {
                    // prevent the typed key to be entered into the textbox
                    break;
                }
            }

            // Prevent the textbox letting the text be added.
            e.Handled = true;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Only the unmasked path mirrors Text here; with a mask, RefreshText updates
            // TextWithoutPrompt itself.
            if (m_MaskEmpty)
            {
                m_UpdatingPromptlessText = true;
                CoerceValue(TextWithoutPromptProperty);
                m_UpdatingPromptlessText = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (m_MaskEmpty)
            {
                base.OnPreviewKeyDown(e);
                CoerceValue(TextWithoutPromptProperty);
                return;
            }

            // Keys other than Space, Back and Delete pass unhandled, and base.OnPreviewKeyDown is
            // not called while a mask is set.
            int pos = this.SelectionStart;
            switch (e.Key)
            {
                // Space goes through AddCharacter and is marked handled, so it gets the same mask
                // checks as typed text.
                case Key.Space:
                    int newPos;
                    AddCharacter(' ', this.SelectionStart, out newPos);
                    e.Handled = true;
                    break;
                case Key.Back:
                    if (this.SelectionLength > 0)
                    {
                        RemoveRange(this.SelectionStart, this.SelectionLength);
                    }
                    else
                    {
                        if (pos > 0)
                        {
                            // Example: with mask 000-00 and the caret at 4, just past the dash,
                            // pos becomes 3, the literal, and the backward search returns 2, so
                            // the digit before the dash is removed.
                            pos--;
                            pos = GetPreviousEditablePosition(pos);
                            Remove(pos);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Delete:

                    // A one-character selection falls through to the single Remove, which deletes
                    // the same slot.
                    if (this.SelectionLength > 1)
                    {
                        RemoveRange(this.SelectionStart, this.SelectionLength);
                    }
                    else
                    {
                        Remove(this.SelectionStart);
                    }

                    e.Handled = true;
                    break;
            }
        }
    }
}
