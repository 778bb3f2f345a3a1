using System.ComponentModel;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Represents a dialog button.
    /// </summary>
    public class DialogButtonInfo : INotifyPropertyChanged
    {
        #region Members
        private bool isCancel;
        private bool isDefault;
        private string text;
        private object key;
        /// <summary>
        /// Buttons start enabled.
        /// </summary>
        bool m_IsEnabled = true;

        /// <summary>
        /// Gets a value indicating whether it is a cancel button.
        /// </summary>
        public bool IsCancel { get => isCancel; private set => isCancel = value; }
        /// <summary>
        /// Gets a value indicating whether it is a default button.
        /// </summary>
        public bool IsDefault { get => isDefault; private set => isDefault = value; }

        /// <summary>
        /// Gets or sets a value indicating whether the button is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => m_IsEnabled;
            set
            {
                m_IsEnabled = value;
                // Only IsEnabled raises PropertyChanged; the other properties are set only by the
                // constructors.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
            }
        }
        /// <summary>
        /// Gets the text of the button.
        /// </summary>
        public string Text
        {
            get => text;
            private set
            {
                text = value;
            }
        }
        /// <summary>
        /// Gets the key of the button.
        /// </summary>
        public object Key
        {
            get => key;
            private set
            {
                key = value;
            }
        }
        #endregion//Members

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButtonInfo"/> class.
        /// </summary>
        /// <param name="key">The key of the button.</param>
        /// <param name="text">The button text.</param>
        public DialogButtonInfo(object key, string text)
        {
            Key = key;
            Text = text;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButtonInfo"/> class.
        /// </summary>
        /// <param name="key">The key of the button.</param>
        /// <param name="text">The button text.</param>
        /// <param name="isDefault">Indicates whether the button is the default button.</param>
        public DialogButtonInfo(object key, string text, bool isDefault) : this(key, text) { IsDefault = isDefault; }
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButtonInfo"/> class.
        /// </summary>
        /// <param name="key">The key of the button.</param>
        /// <param name="text">The button text.</param>
        /// <param name="isDefault">Indicates whether the button is the default button.</param>
        /// <param name="isCancel">Indicates whether the button is the cancel button.</param>
        public DialogButtonInfo(object key, string text, bool isDefault, bool isCancel) : this(key, text, isDefault) { IsCancel = isCancel; }
        #endregion//Constructors

        /// <summary>
        /// Gets the button text as an associated string.
        /// </summary>
        public override string ToString()
        {
            // For example, Text "OK" becomes "OK" in double quotes followed by a space.
            return "\"" + Text + "\" ";
        }

        #region Events
        /// <summary>
        /// Occurs when a property value of the object has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion //Events
    }
}
