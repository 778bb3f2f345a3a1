using System;
using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// A busy indicator: enabling it shows the program's busy cursor, disabling it clears it. The
    /// App sets Show to the call that does so on the UI thread; without it (no WPF) only the flag
    /// changes. In this namespace because the report view, which names only it, uses it too.
    /// </summary>
    public class BusySpinner : ViewModelBase
    {
        private bool m_IsEnabled;

        /// <summary>
        /// Called with true when the busy cursor should show, false when not.
        /// </summary>
        public static Action<bool> Show { get; set; }

        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                m_IsEnabled = value;
                OnPropertyChanged(() => IsEnabled);
                var show = Show;
                if (show != null)
                {
                    show(value);
                }
            }
        }
    }
}
