using System;
using System.Windows.Interop;

namespace Valmebex.CommonStuff
{
    /// <summary>
    /// Class that informs us about messages occured on WindowsProcedure
    /// </summary>
    static public class WindowsMessageRelay
    {
        static public event EventHandler<WinMessageEventArgs> WindowsMessageOccured;

        /// <summary>
        /// Raises WindowsMessageOccured with the relay type as sender, and does nothing when no
        /// handler is attached.
        /// </summary>
        static public void MessageOccured(MSG message)
        {
            if (WindowsMessageOccured == null) return;

            // Handlers get a new MSG carrying only hwnd, message, wParam and lParam, so its time
            // and pt fields stay at their defaults.
            WindowsMessageOccured(typeof(WindowsMessageRelay), new WinMessageEventArgs(
                new MSG()
                {
                    hwnd = message.hwnd,
                    message = message.message,
                    wParam = message.wParam,
                    lParam = message.lParam
                }
            ));
        }
    }

    /// <summary>
    /// Message args which are published by WindowsMessageRelay class
    /// </summary>
    public class WinMessageEventArgs : EventArgs
    {
        public MSG Message { get; private set; }
        public WinMessageEventArgs(MSG message)
        {
            Message = message;
        }
    }
}
