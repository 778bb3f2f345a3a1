using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Valmebex.MicroPhocus.Application;

namespace Valmebex.MicroPhocus
{
    /// <summary>
    /// The main window: the main menu, the current page, the progress bar and the toast and
    /// dialog areas. Its DataContext is the ShellViewModel.
    /// </summary>
    public partial class MainWindow : Window, IShellView
    {
        private readonly SynchronizationContext m_Context;

        public MainWindow()
        {
            InitializeComponent();
            m_Context = new DispatcherSynchronizationContext(Dispatcher);
            AttachBehaviors();
        }

        /// <summary>
        /// The UI thread's context, which the view models pass to their ContextCollections.
        /// </summary>
        public SynchronizationContext Context
        {
            get { return m_Context; }
        }

        /// <summary>
        /// Attaches the comms-module plug/unplug behaviour (MainWindow.Device.cs).
        /// </summary>
        partial void AttachBehaviors();
    }
}
