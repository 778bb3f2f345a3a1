using System;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// Page navigation: Nav.Service.NavigateTo(page, true) shows a page in the shell.
    /// </summary>
    public class Nav
    {
        #region Fields
        private static readonly Nav m_Service = new Nav();
        private Page m_CurrentPage;
        #endregion Fields

        #region Properties
        public static Nav Service
        {
            get { return m_Service; }
        }

        public Page CurrentPage
        {
            get { return m_CurrentPage; }
        }
        #endregion Properties

        /// <summary>
        /// Raised after the current page has changed; the shell shows CurrentPage.
        /// </summary>
        public event EventHandler Navigated;

        private Nav()
        {
        }

        /// <summary>
        /// Shows the page unless the page's PreNavigate refuses.
        /// Returns whether the page is now shown. With callHooks false the old and new page's
        /// OnNavigateAway/OnNavigateTo are not called.
        /// </summary>
        public bool NavigateTo(Page page, bool callHooks)
        {
            if (page == null || !page.PreNavigate())
            {
                return false;
            }
            Page previous = m_CurrentPage;
            if (callHooks && previous != null)
            {
                previous.OnNavigateAway();
            }
            m_CurrentPage = page;
            if (callHooks)
            {
                page.OnNavigateTo();
            }
            var handler = Navigated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return true;
        }
    }
}
