using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Provides a list of collections of predefined <seealso cref="DialogButtonInfo"/>. This class can not be inherited.
    /// </summary>
    public static class DialogButtonCollections
    {
        /// <summary>
        /// These arrays hold the same shared DialogButtons instances, so changing any element is
        /// visible wherever the button is used.
        /// </summary>
        static DialogButtonInfo[] okCancel = new DialogButtonInfo[] { DialogButtons.Ok, DialogButtons.Cancel };
        static DialogButtonInfo[] yesno = new DialogButtonInfo[] { DialogButtons.Yes, DialogButtons.No };
        static DialogButtonInfo[] abortretryfail = new DialogButtonInfo[] { DialogButtons.Abort, DialogButtons.Retry, DialogButtons.Fail };
        
        /// <summary>
        /// Gets or sets a predefined collection of dialog buttons - "Abort", "Retry", "Fail"
        /// </summary>
        public static DialogButtonInfo[] AbortRetryFail { get { return abortretryfail; } set { abortretryfail = value; } }
        /// <summary>
        /// Gets or sets a predefined collection of dialog buttons - "Yes", "No"
        /// </summary>
        public static DialogButtonInfo[] YesNo { get { return yesno; } set { yesno = value; } }
        /// <summary>
        /// Gets or sets a predefined collection of dialog buttons - "OK", "Cancel"
        /// </summary>
        public static DialogButtonInfo[] OkCancel { get { return okCancel; } set { okCancel = value; } }
    }
}
