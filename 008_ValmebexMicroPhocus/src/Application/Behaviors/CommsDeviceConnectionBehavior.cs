using System;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Interop;


namespace Valmebex.MicroPhocus.Application.Behaviors
{

    public class CommsDeviceConnectionBehavior : Behavior<Window>
    {
        /// <summary>
        /// 537 is 0x219, the Windows message sent when a device is added or removed.
        /// </summary>
        public const int WM_DEVICECHANGE = 537;

        protected override void OnAttached()
        {
            base.OnAttached();

            // The hook waits for Loaded because the window has no handle before then; it is wired
            // once, so a later Loaded does not register the device handlers again.
            RoutedEventHandler onLoaded = null;
            onLoaded = (s, e) => 
            {
                AssociatedObject.Loaded -= onLoaded;
                WireUpWndProc();
            };
            AssociatedObject.Loaded += onLoaded;
        }

        protected override void OnDetaching()
        {
            RemoveWndProc();
            base.OnDetaching();
        }

        /// <summary>
        /// Applies a window procedure to handle messages.
        /// </summary>
        void WireUpWndProc()
        {
            IntPtr windowHandle = new WindowInteropHelper(AssociatedObject).Handle;
            HwndSource source = HwndSource.FromHwnd(windowHandle);

            //Register the logger to check for the device being plugged in or removed
            Device.Manager.RegisterForDeviceChange(windowHandle);
            
            if (source != null)
            {
                // The delegate is kept in a field so that RemoveHook receives the same instance
                // that was added.
                _hook = WndProc;
                source.AddHook(_hook);
            }
        }

        void RemoveWndProc()
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(AssociatedObject).Handle);

            // Device handlers are cleared before unhooking, so no device callbacks outlive the
            // behavior.
            Device.Manager.ClearDeviceHandlers();

            if (source != null)
            {
                source.RemoveHook(_hook);
            }
        }

        HwndSourceHook _hook;

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Device.Manager.RegisterWindowsMessagesHandler(hwnd, msg, wParam, lParam);

            // Every message is passed on to the device manager and left unhandled, so WPF still
            // processes it.
            return IntPtr.Zero;
        }
    }
}
