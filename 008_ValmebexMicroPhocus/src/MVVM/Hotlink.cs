using System.Windows.Input;

namespace Valmebex.MVVM
{
    /// <summary>
    /// A link the shell lists; ClosableByUser links show a close button bound to CloseCommand.
    /// </summary>
    public class Hotlink : CommandViewModel
    {
        private bool m_ClosableByUser;
        private ICommand m_CloseCommand;

        public bool ClosableByUser
        {
            get { return m_ClosableByUser; }
            set { m_ClosableByUser = value; OnPropertyChanged(() => ClosableByUser); }
        }

        public ICommand CloseCommand
        {
            get { return m_CloseCommand; }
            set { m_CloseCommand = value; OnPropertyChanged(() => CloseCommand); }
        }
    }
}
