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
        /// This event hides the base class event; ForceRequery raises it and also asks the
        /// CommandManager to requery, so handlers attached through the base class refresh too.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public void ForceRequery()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
            CommandManager.InvalidateRequerySuggested();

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
