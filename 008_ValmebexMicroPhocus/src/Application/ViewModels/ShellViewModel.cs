using System;
using System.Threading;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The main window's view model: the current page, the progress bar, the toast and dialog
    /// areas and the report links, and the messages no page handles. The main menu and the
    /// readback page are in ShellViewModel.Menu.cs, the links and the group lookup in
    /// ShellViewModel.Database.cs, the windows it opens in ShellViewModel.Windows.cs (the only
    /// part that touches WPF types).
    /// </summary>
    public partial class ShellViewModel : ViewModel
    {
        #region Fields
        /// <summary>
        /// How long a toast stays shown, in milliseconds.
        /// </summary>
        private const int TOAST_TIME = 4000;

        private readonly SynchronizationContext m_context;
        private readonly Timer m_ToastTimer;
        private Page m_CurrentPage;
        private ProgressBarViewModel m_ProgressBar;
        private Toast m_Toast;
        private DialogViewModel m_Dialog;
        private ContextCollection<Hotlink> m_Hotlinks;
        private int m_SelectedGroupId = -1;
        #endregion Fields

        #region Properties
        /// <summary>
        /// The page the shell shows; set by Nav.
        /// </summary>
        public Page CurrentPage
        {
            get { return m_CurrentPage; }
            private set { m_CurrentPage = value; OnPropertyChanged(() => CurrentPage); }
        }

        public ProgressBarViewModel ProgressBar
        {
            get { return m_ProgressBar; }
            private set { m_ProgressBar = value; OnPropertyChanged(() => ProgressBar); }
        }

        /// <summary>
        /// The toast shown, null when none.
        /// </summary>
        public Toast Toast
        {
            get { return m_Toast; }
            private set { m_Toast = value; OnPropertyChanged(() => Toast); }
        }

        /// <summary>
        /// The dialog shown over the page, null when none.
        /// </summary>
        public DialogViewModel Dialog
        {
            get { return m_Dialog; }
            private set { m_Dialog = value; OnPropertyChanged(() => Dialog); }
        }

        /// <summary>
        /// One link per saved report.
        /// </summary>
        public ContextCollection<Hotlink> Hotlinks
        {
            get { return m_Hotlinks; }
            private set { m_Hotlinks = value; OnPropertyChanged(() => Hotlinks); }
        }
        #endregion Properties

        #region Constructor
        public ShellViewModel(IShellView view)
        {
            m_context = view.Context;
            DisplayName = "MicroPhocus";
            ProgressBar = new ProgressBarViewModel(m_context);
            Hotlinks = new ContextCollection<Hotlink>(m_context);
            m_ToastTimer = new Timer(s => OnContext(() => Toast = null));
            Nav.Service.Navigated += (s, e) => OnContext(() => CurrentPage = Nav.Service.CurrentPage);
            CreateMenuAndPages();
            LoadHotlinks();
            Nav.Service.NavigateTo(new HomePageViewModel(), true);
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Creates the main menu and the pages that must listen from the start
        /// (ShellViewModel.Menu.cs).
        /// </summary>
        partial void CreateMenuAndPages();

        /// <summary>
        /// Queues the action on the UI context (runs it directly when there is none). Posted, not
        /// sent, so a message from a worker never waits on a busy UI thread.
        /// </summary>
        private void OnContext(Action action)
        {
            if (m_context == null)
            {
                action();
            }
            else
            {
                m_context.Post(s => action(), null);
            }
        }

        [MediatorMessageSink(MessageKeys.ShowToast)]
        public void ShowToast(Toast toast)
        {
            OnContext(() => Toast = toast);
            m_ToastTimer.Change(TOAST_TIME, Timeout.Infinite);
        }

        [MediatorMessageSink(MessageKeys.ShowDialog)]
        public void ShowDialog(ShowDialogEventArgs e)
        {
            var dialog = e.Dialog;
            dialog.RequestClose += (s, a) => OnContext(() =>
            {
                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            });
            OnContext(() => Dialog = dialog);
        }

        [MediatorMessageSink(MessageKeys.SelectedGroupChanged)]
        public void SelectedGroupChanged(int batchId)
        {
            m_SelectedGroupId = batchId;
        }
        #endregion Methods
    }
}
