/*
 * Defines the responses a dialog can give, and the contract dialog content meets: it is told when
 * added to a Dialog and when a dialog button is pressed.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// The responses a dialog can give.
    /// </summary>
    public enum DialogResponse
    {
        Yes,
        No,
        OK,
        Cancel,
        Abort,
        Retry,
        Fail
    }

    public interface IDialogContent
    {
        void OnDialogButtonPressed(DialogClosingEventArgs e);

        void AddedToDialog(Dialog parentDialog);
    }
}
