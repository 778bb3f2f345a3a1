using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The readback page's groups (BatchDetail rows with their loggers), the loggers in the
    /// database and the loggers the comms module finds in radio range.
    /// </summary>
    public class BatchViewModel : ViewModel
    {
        #region Fields

        private SynchronizationContext m_context;
        private bool m_DeviceConnected;
        private ObservableCollection<BatchItem> m_Batches = new ObservableCollection<BatchItem>();
        private ObservableCollection<LoggerViewModel> m_LoggerCollection = new ObservableCollection<LoggerViewModel>();
        private ObservableCollection<LoggerViewModel> m_FoundLoggerCollection = new ObservableCollection<LoggerViewModel>();

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised with true after a search of the radio range that found no logger (a toast says so).
        /// </summary>
        public event EventHandler<bool> DoTheToast;

        /// <summary>
        /// Raised after a search that found loggers; the flag says whether results stay shown.
        /// </summary>
        public event EventHandler<bool> ShowReadbackResults;

        #endregion Events

        #region Properties

        public bool DeviceConnected
        {
            get { return m_DeviceConnected; }
            set { m_DeviceConnected = value; OnPropertyChanged(() => DeviceConnected); }
        }

        /// <summary>
        /// The groups, each with its loggers; a selected group's loggers are read back.
        /// </summary>
        public ObservableCollection<BatchItem> Batches
        {
            get { return m_Batches; }
        }

        /// <summary>
        /// Every logger in the database.
        /// </summary>
        public ObservableCollection<LoggerViewModel> LoggerCollection
        {
            get { return m_LoggerCollection; }
        }

        /// <summary>
        /// The loggers the comms module found in radio range at the last search.
        /// </summary>
        public ObservableCollection<LoggerViewModel> FoundLoggerCollection
        {
            get { return m_FoundLoggerCollection; }
        }

        /// <summary>
        /// The loggers of the selected groups.
        /// </summary>
        public IEnumerable<LoggerViewModel> SelectedBatchLoggers
        {
            get { return Batches.Where(b => b.IsSelected).SelectMany(b => b.Loggers).ToList(); }
        }

        public RelayCommand FindLoggersCommand { get; private set; }

        #endregion Properties

        #region Constructor

        public BatchViewModel(SynchronizationContext context)
        {
            m_context = context;
            FindLoggersCommand = new RelayCommand(p => Task.Run(() => FindLoggers()));
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Reloads the groups and the loggers from the database.
        /// </summary>
        public void GetAllBatches()
        {
            List<BatchItem> batches = new List<BatchItem>();
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                foreach (BatchDetail batch in context.BatchDetails.Include("Loggers").OrderBy(b => b.batch_id).ToList())
                {
                    BatchItem item = new BatchItem { DisplayName = batch.description };
                    item.Loggers.AddRange(batch.Loggers.OrderBy(l => l.serial).Select(l => new LoggerViewModel { Serial = l.serial, IsInGroup = true }));
                    batches.Add(item);
                }
            }
            OnContext(() =>
            {
                Batches.Clear();
                foreach (BatchItem item in batches)
                    Batches.Add(item);
            });
            UpdateLoggerList();
        }

        /// <summary>
        /// Reloads the loggers from the database, so loggers just read back appear.
        /// </summary>
        public void UpdateLoggerList()
        {
            List<long> serials;
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                serials = context.Loggers.Select(l => l.serial).OrderBy(s => s).ToList();
            }
            OnContext(() =>
            {
                LoggerCollection.Clear();
                foreach (long serial in serials)
                    LoggerCollection.Add(new LoggerViewModel { Serial = serial });
            });
        }

        /// <summary>
        /// Asks the comms module which loggers are in range and lists them.
        /// </summary>
        public void FindLoggers()
        {
            List<int> serials = Device.VisibleLoggers().ToList();
            OnContext(() =>
            {
                FoundLoggerCollection.Clear();
                foreach (int serial in serials)
                    FoundLoggerCollection.Add(new LoggerViewModel { Serial = serial });
            });

            if (serials.Count == 0)
            {
                Mediator.PostMessage(MessageKeys.ShowToast, new Toast { DisplayName = Resources.sNoLoggers });
                DoTheToast?.Invoke(this, true);
            }
            else
            {
                ShowReadbackResults?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Runs a change of the bound collections on the page's context when there is one.
        /// </summary>
        private void OnContext(Action action)
        {
            if (m_context != null)
                m_context.Send(s => action(), null);
            else
                action();
        }

        #endregion Methods

        /// <summary>
        /// One group on the readback page.
        /// </summary>
        public class BatchItem : ViewModel
        {
            private bool m_IsSelected;

            public List<LoggerViewModel> Loggers { get; } = new List<LoggerViewModel>();

            public bool IsSelected
            {
                get { return m_IsSelected; }
                set { m_IsSelected = value; OnPropertyChanged(() => IsSelected); }
            }
        }
    }
}
