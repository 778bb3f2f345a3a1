using System;
using Valmebex.MicroPhocus.Application.ViewModels;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// The argument of MessageKeys.ShowDialog: the dialog the shell shows until it closes.
    /// </summary>
    public class ShowDialogEventArgs : System.EventArgs
    {
        public DialogViewModel Dialog { get; set; }
    }
}
