using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// A view model shown as the shell's current page. Nav asks PreNavigate before showing it and
    /// calls OnNavigateAway/OnNavigateTo around the change.
    /// </summary>
    public class Page : ViewModel
    {
        private ViewModel m_PageHelp;

        /// <summary>
        /// The help shown for this page, if any.
        /// </summary>
        public ViewModel PageHelp
        {
            get { return m_PageHelp; }
            set { m_PageHelp = value; OnPropertyChanged(() => PageHelp); }
        }

        /// <summary>
        /// False keeps the page from being shown.
        /// </summary>
        public virtual bool PreNavigate()
        {
            return true;
        }

        public virtual void OnNavigateTo()
        {
        }

        public virtual void OnNavigateAway()
        {
        }
    }
}
