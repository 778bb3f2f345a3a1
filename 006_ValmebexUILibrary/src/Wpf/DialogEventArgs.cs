/*
 * Event data for a dialog closing or having closed, carrying the Dialog and a key object; the
 * closing variant adds Cancel and Handled flags that handlers can set.
 */
using System;

namespace Valmebex.UILibrary.Wpf
{
    public class DialogClosedEventArgs : EventArgs
    {
        private object m_Key = null;

        public object Key { get; private set; }
        public Dialog Dialog { get; private set; }

        public DialogClosedEventArgs(Dialog parentDialog, object key)
        {
            this.Key = key;
            this.Dialog = parentDialog;
        }
    }

    public class DialogClosingEventArgs : DialogClosedEventArgs
    {
        /// <summary>
        /// Both flags start false, so closing goes ahead unless a handler sets Cancel.
        /// </summary>
        public bool Cancel { get; set; }
        public bool Handled { get; set; }

        public DialogClosingEventArgs(Dialog parentDialog, object key)
            : base(parentDialog, key)
        {
        }
    }
}
