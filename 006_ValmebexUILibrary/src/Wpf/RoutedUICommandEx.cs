using System.Windows;
using System.Windows.Input;
using System;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Routed UI command whose CanExecuteChanged can be raised on demand instead of waiting for a
    /// requery.
    /// </summary>
    public class RoutedUICommandEx : RoutedUICommand
    {
        /// <summary>
        /// This event hides the base class event, so only handlers attached through this type
        /// receive ForceRequery.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public void ForceRequery()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());

        }
        // Creates a new command with the specified name and owner type
        public RoutedUICommandEx(string text, string name, Type ownerType)
            : base(text, name, ownerType)
        {

        }

        // Creates a new command with the specified name, owner type and keyboard shortcuts
        public RoutedUICommandEx(string text, string name, Type ownerType, InputGestureCollection inputGestures)
            : base(text, name, ownerType, inputGestures)
        {
        }
    }
}
