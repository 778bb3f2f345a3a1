using System.Windows.Input;

namespace Valmebex.MVVM
{
    /// <summary>
    /// A command with the name and description a button shows.
    /// </summary>
    public class CommandViewModel : ViewModel
    {
        private ICommand m_Command;
        public ICommand Command
        {
            get { return m_Command; }
            set { m_Command = value; OnPropertyChanged(() => Command); }
        }
    }
}
