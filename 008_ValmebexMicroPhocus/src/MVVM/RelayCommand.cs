using System;
using System.Windows.Input;

namespace Valmebex.MVVM
{
    /// <summary>
    /// An ICommand over a delegate and an optional predicate. Bound controls ask CanExecute again
    /// whenever CommandManager suggests a requery; only subscribing touches CommandManager, so the
    /// class loads where WPF is absent.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;
        private readonly Predicate<object> m_CanExecute;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute(parameter);
        }

        /// <summary>
        /// Runs the action only when the predicate allows it.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                m_Execute(parameter);
            }
        }
    }
}
