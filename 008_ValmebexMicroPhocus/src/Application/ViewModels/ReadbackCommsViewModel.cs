/*
 * Coordinates reading logged data back from a connected device. A manual command reads the loggers
 * the user selected, while a logger-connected message reads every logger in the loaded list
 * automatically. Both paths run on background tasks and bracket the read with mediator messages
 * that drive the progress bar and block data path changes. Both collect outcome text in
 * FailedMessageList. A successful read that returned log data raises a Yes/No prompt whose Yes
 * answer clears the comms module. Connection state is re-read from the device manager after each
 * step and mirrored into the BatchViewModel, whose events feed back into the results flags.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Valmebex.MVVM;
using System.Threading;
using System.Threading.Tasks;
using Resources = Valmebex.MicroPhocus.Properties.Resources;
using System.Windows.Forms;
using System;
using System.Diagnostics;
using Valmebex.Utilities;
using Valmebex.MicroPhocus.Application;
using Valmebex.PhocusCore;
using System.Linq;
using Valmebex.Data;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class ReadbackCommsViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// A single shared instance is created on the first GetPage call and returned by every
        /// later call.
        /// </summary>
        static ReadbackCommsViewModel Page;
        SynchronizationContext m_context;
        private const string TAG = "Comms ViewModel";

        /// <summary>
        /// Set while the upgrade toast is suppressed, so repeated failed checks within the reset
        /// delay show one toast.
        /// </summary>
        private bool UpgradeMessage;
        /// <summary>
        /// The context is used only when the instance is first created; later calls ignore it, but
        /// every call reloads all batches.
        /// </summary>
        public static ReadbackCommsViewModel GetPage(SynchronizationContext context)
        {
            if (Page == null)
            {
                Page = new ReadbackCommsViewModel(context);
            }
            Page.BatchContext.GetAllBatches();

            return Page;
        }

        bool m_DeviceConnected;
        bool m_ReadbackResults;
        bool m_ShowMessagePrompt;
        bool m_ReadBackFinished;
        bool m_ReadBackSoundFiles;
        List<string> m_failedMessageList;
        CommandViewModel m_YesDeleteCommand;
        CommandViewModel m_NoDeleteCommand;
        CommandViewModel m_ClearCommand;
        CommandViewModel m_ProgramCommand;
        RelayCommand m_ReadBackCommand;
        RelayCommand m_CancelReadbackCommand;

        BatchViewModel m_BatchContext;
        public string PromptDelete { get; set; }
        public bool ConnectedDevice
        {
            get { return m_DeviceConnected; }
            set
            {
                m_DeviceConnected = value;
                if (m_DeviceConnected)
                {
                    // A connected device is stored as connected only if it can program multiple
                    // configurations. Otherwise the field ends up false, so bindings and
                    // BatchContext treat it as disconnected.
                    bool upgrade = m_DeviceConnected = Device.CanProgramMultipleConfigs();

                    if (!upgrade)
                    {
                        if (!UpgradeMessage)
                        {
                            UpgradeMessage = true;
                            Toast toast = new Toast { DisplayName = String.Format("Device needs an upgrade, contact customer service") };
                            Mediator.PostMessage(MessageKeys.ShowToast, toast);
                        }
                        // Clears the suppression flag on a pool thread after three seconds. A
                        // timer starts on every failed check, not only when a toast was shown.
                        Task.Run(() =>
                        {
                            Thread.Sleep(3000);
                            UpgradeMessage = false;
                        });

                    }
                }
                OnPropertyChanged(() => ConnectedDevice);
            }
        }
        public bool ReadbackResults
        {
            get { return m_ReadbackResults; }
            set
            {
                m_ReadbackResults = value;
                OnPropertyChanged(() => ReadbackResults);

            }
        }
        public bool ShowMessagePrompt
        {
            get { return m_ShowMessagePrompt; }
            set
            {
                m_ShowMessagePrompt = value;
                OnPropertyChanged(() => ShowMessagePrompt);
                // Setting true opens the delete prompt on a separate task, so the setter's caller,
                // here often the readback task, does not wait for the user. Setting false only
                // updates the flag and does not close an open box.
                if (value)
                {
                    Task Delete = new Task(() =>
                    {
                        // The process name is the friendly name cut at its last dot, e.g.
                        // "App.exe" gives "App". The first process found with that name supplies
                        // the owner window for the message box.
                        string t = AppDomain.CurrentDomain.FriendlyName;
                        Process[] proc = Process.GetProcessesByName(t.Substring(0, t.LastIndexOf('.')));


                        DialogResult result = MessageBox.Show(new WindowWrapper(proc[0].MainWindowHandle), PromptDelete, Resources.sReadbackSuccess, MessageBoxButtons.YesNo);

                        if (result == DialogResult.Yes)
                        {
                            DeleteYesPrompt();

                        }
                        else if (result == DialogResult.No)
                        {
                            DeleteNoPrompt();
                        }


                    });
                    Delete.Start();
                }
            }
        }

        /// <summary>
        /// Starts true, turns false while a manual readback runs, and is set true again in that
        /// read's finally block; the connection-triggered read leaves it unchanged.
        /// </summary>
        public bool ReadBackFinished
        {
            get { return m_ReadBackFinished; }
            set
            {
                m_ReadBackFinished = value;

                OnPropertyChanged(() => ReadBackFinished);
            }
        }

        public bool ReadBackSoundFiles
        {
            get { return m_ReadBackSoundFiles; }
            set
            {
                m_ReadBackSoundFiles = value;

                OnPropertyChanged(() => ReadBackSoundFiles);
            }
        }

        /// <summary>
        /// Holds the outcome lines for the latest read; each read replaces the list before its
        /// background task fills it.
        /// </summary>
        public List<string> FailedMessageList
        {
            get { return m_failedMessageList; }
            set
            {
                m_failedMessageList = value;
                OnPropertyChanged(() => FailedMessageList);
            }
        }
        public CommandViewModel YesDeleteCommand
        {
            get { return m_YesDeleteCommand; }
            set
            {
                m_YesDeleteCommand = value;
                OnPropertyChanged(() => YesDeleteCommand);
            }
        }

        public CommandViewModel NoDeleteCommand
        {
            get { return m_NoDeleteCommand; }
            set
            {
                m_NoDeleteCommand = value;
                OnPropertyChanged(() => NoDeleteCommand);
            }
        }

        public CommandViewModel ClearCommand
        {
            get { return m_ClearCommand; }
            set
            {
                m_ClearCommand = value;
                OnPropertyChanged(() => ClearCommand);
            }
        }

        public CommandViewModel ProgramCommand
        {
            get { return m_ProgramCommand; }
            set
            {
                m_ProgramCommand = value;
                OnPropertyChanged(() => ProgramCommand);
            }
        }


        public RelayCommand ReadBackCommand
        {
            get { return  m_ReadBackCommand; }
            set
            {
                m_ReadBackCommand = value;
                OnPropertyChanged(() => ReadBackCommand);
            }
        }
        public RelayCommand CancelReadbackCommand
        {
            get { return m_CancelReadbackCommand; }
            set
            {
                m_CancelReadbackCommand = value;
                OnPropertyChanged(() => CancelReadbackCommand);
            }
        }

        public BatchViewModel BatchContext
        {
            get { return m_BatchContext; }
            set 
            { 
                m_BatchContext = value;
                OnPropertyChanged(() => BatchContext);
            }
        }

        /// <summary>
        /// Guards the connection-triggered read, so a LoggerConnected message that arrives while
        /// one is running is skipped.
        /// </summary>
        public bool Reading { get; private set; }
        #region Constructor
        public ReadbackCommsViewModel(SynchronizationContext context)
        {
            // This goes through the ConnectedDevice setter, so constructing the page can already
            // post the upgrade toast.
            ConnectedDevice = Device.Manager.isDeviceConnected;
        
            ReadbackResults = false;
            ReadBackFinished = true;

            m_context = context;
            BatchContext = new BatchViewModel(context);

            // The BatchContext events set ReadbackResults and re-read the connection state, which
            // is then pushed back into BatchContext.
            BatchContext.DoTheToast += BatchContext_DoTheToast;
            BatchContext.ShowReadbackResults += BatchContext_ShowReadbackResults;

            ProgramCommand = new CommandViewModel
            {
                DisplayName = Resources.sProgramTitle,
                Description = Resources.sProgramTooltip,
                Command = new RelayCommand(p => ProgramNav())
            };

            YesDeleteCommand = new CommandViewModel
            {
                DisplayName = Resources.sPromptYes,
                Description = Resources.sPromptYes,
                Command = new RelayCommand(p => DeleteYesPrompt())
            };

            NoDeleteCommand = new CommandViewModel
            {
                DisplayName = Resources.sPromptNo,
                Description = Resources.sPromptNo,
                Command = new RelayCommand(p => DeleteNoPrompt())
            };

            // Clear shares DeleteNoPrompt with the No answer: it hides the results and the prompt
            // without touching the device.
            ClearCommand = new CommandViewModel
            {
                DisplayName = Resources.sClear,
                Description = Resources.sClear,
                Command = new RelayCommand(p => DeleteNoPrompt())
            };

            ReadBackCommand = new RelayCommand(p => Readback()
                );
            CancelReadbackCommand = new RelayCommand((p) => Device.CancelReadback()
                );
            PromptDelete = Resources.SPromptDelete;
        }


        #endregion Constructor

        #region Methods

        private void DeleteNoPrompt()
        {
            ReadbackResults = false;
            ShowMessagePrompt = false;
        }
        /// <summary>
        /// Yes hides the results and the prompt first, then clears the comms module on a separate
        /// task so the caller does not wait on the device.
        /// </summary>
        private void DeleteYesPrompt()
        {
            ReadbackResults = false;
            ShowMessagePrompt = false;

            CancellationToken token = new CancellationToken();
            Task ClearCommsModule = new Task(() => {
                Device.ClearComms();
            }, token);
            ClearCommsModule.Start();
        }


        /// <summary>
        /// e decides whether results are shown; the connection state is re-read from the device
        /// manager and mirrored into BatchContext.
        /// </summary>
        private void BatchContext_ShowReadbackResults(object sender, bool e)
        {
            ReadbackResults = e;
            ConnectedDevice = Device.Manager.isDeviceConnected;
            
            BatchContext.DeviceConnected = ConnectedDevice;
        }

        /// <summary>
        /// Any toast from BatchContext hides the results, whatever the value of e.
        /// </summary>
        private void BatchContext_DoTheToast(object sender, bool e)
        {
            ReadbackResults = false;
            ConnectedDevice = Device.Manager.isDeviceConnected;
            BatchContext.DeviceConnected = ConnectedDevice;
        }

        public void Readback()
        {
            // Returns without changing any flag when the device cannot program multiple
            // configurations, so no progress or results appear.
            if (!Device.CanProgramMultipleConfigs())
                return;


            ReadBackFinished = false;
            ReadbackResults = false;
            ShowMessagePrompt = false;
            CancellationToken token = new CancellationToken();
            List<LoggerViewModel> loggers = new List<LoggerViewModel>();

            // The read set is the loggers of the selected batches plus the individually selected
            // found loggers; serials are cast to int for the device call.
            loggers.AddRange(BatchContext.SelectedBatchLoggers);
            loggers.AddRange(BatchContext.FoundLoggerCollection.Where(l => l.IsSelected));

         

            List<int> loggerSerials = new List<int>();
            FailedMessageList = new List<string>();
            foreach (LoggerViewModel logger in loggers)
            {
                loggerSerials.Add((int)logger.Serial);
            }

            Task readBackTask = new Task(() => 
            {
                // StartProcess hands the progress bar Device.CancelReadback as its cancel action.
                // CannotUpdateDataPath here and CanUpdateDataPath in finally bracket the read
                // whatever its outcome.
                Mediator.PostMessage(MessageKeys.StartProcess, new Action(Device.CancelReadback));
                Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);
                try
                {
                    RoutineResult Result = Device.ReadBack(loggerSerials, false);

                    if (Result.Success)
                    {
                       
                        // A successful read either returned log data, which raises the delete
                        // prompt, or had nothing to read, which only adds a notice; both reload
                        // the logger list.
                        if (Device.ReadBackResultsCode == DeviceReadBackResultsCode.SuccessWithLog)
                        {
                            Log.Message(TAG, "Readback Success");
                            FailedMessageList.Add(Resources.sReadbackSuccess);
                            BatchContext.UpdateLoggerList();
                            ShowMessagePrompt = true;
                        }
                        else
                        {
                            Log.Message(TAG, "Readback Success - No Log");
                            FailedMessageList.Add(Resources.sNoDataToReadback);
                            BatchContext.UpdateLoggerList();
                        }           
                    }
                    else if (Result.HasMessages)
                    {
                        // A single message equal to the no-data text is listed without the failure
                        // header. For example, one entry {1234: Timeout} gives the header, "1234:
                        // Timeout" and a blank line, while one no-data entry gives only its own
                        // line and the blank.
                        if (Result.Messages.Count() == 1)
                        {
                            if (Result.Messages.First().Value.ToString() != Resources.sNoDataToReadback)
                            {
                                FailedMessageList.Add(Resources.sReadbackFailedLoggers);
                            }
                        }
                        else
                        {
                            FailedMessageList.Add(Resources.sReadbackFailedLoggers);
                        }
                        foreach (var line in (Result.Messages))
                        {
                            string message = $"{line.Key}: {line.Value.ToString()}";
                            FailedMessageList.Add(message);

                            Log.Message("Readback failed for logger: ", message);
                        }
                        FailedMessageList.Add(" ");
                    }
                    // FinishProcess reports true for any read that returned, failed or not; false
                    // is posted only when an exception is caught.
                    Mediator.PostMessage(MessageKeys.FinishProcess, true);
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                    Mediator.PostMessage(MessageKeys.FinishProcess, false);
                    FailedMessageList.Add("Comms Module Error");
                }
                finally
                {
                    Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
                    // The finally block shows the results and marks the manual read finished even
                    // after an exception, when the list ends with the error line.
                    ReadbackResults = true;
                    ReadBackFinished = true;
                }
            }, token);
            readBackTask.Start();
            // This runs on the calling thread right after the task starts, so it does not wait for
            // the read to finish.
            ConnectedDevice = Device.Manager.isDeviceConnected;
            BatchContext.DeviceConnected = ConnectedDevice;
        }
        /// <summary>
        /// Navigates to programming with the same selection rule as Readback, after hiding the
        /// results.
        /// </summary>
        public void ProgramNav()
        {
            ReadbackResults = false;
            List<LoggerViewModel> loggers = new List<LoggerViewModel>();
            loggers.AddRange(BatchContext.SelectedBatchLoggers);
            loggers.AddRange(BatchContext.FoundLoggerCollection.Where(l => l.IsSelected));

            Nav.Service.NavigateTo(new ProgramCommsViewModel(m_context, null, loggers), true);
        }

        #endregion Methods

        #region MediatorCallbacks

        #region LoggerConnected

        /// <summary>
        /// Triggered by a logger connection. The Reading check and set happen inside the task, so
        /// the handler returns at once.
        /// </summary>
        [MediatorMessageSink(MessageKeys.LoggerConnected)]
        public void DeviceConnected(ConnectionArgs e)
        {
            CancellationToken token = new CancellationToken();
            Task readBackTask = new Task( () => {
                if (Reading)
                    return;

                Reading = true;

                try
                {
                    // Returning here still runs finally, so ReadbackResults becomes true,
                    // CanUpdateDataPath is posted and Reading is cleared even though no read
                    // started.
                    if (!Device.CanProgramMultipleConfigs())
                        return;
                  
                    FailedMessageList = new List<string>();
                    List<int> loggerSerials = new List<int>();

                    // Reloaded so the loggers stored since the list was last loaded are read too.
                    BatchContext.UpdateLoggerList();
                    // Unlike Readback, this reads every logger in the loaded list, not just the
                    // selected ones.
                    foreach (LoggerViewModel logger in BatchContext.LoggerCollection)
                    {
                        loggerSerials.Add((int)logger.Serial);
                    }

                    Mediator.PostMessage(MessageKeys.StartProcess, new Action(Device.CancelReadback));
                    Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);
                    RoutineResult Result = new RoutineResult();
                        Result =  Device.ReadBack(loggerSerials, false);
                
                    if (Result.Success)
                    {
                        if (Device.ReadBackResultsCode == DeviceReadBackResultsCode.SuccessWithLog)
                        {
                            Log.Message(TAG, "Readback Success");
                            FailedMessageList.Add(Resources.sReadbackSuccess);
                            BatchContext.UpdateLoggerList();
                            ShowMessagePrompt = true;
                        }
                        else
                        {
                            Log.Message(TAG, "Readback Success - No Log");
                            FailedMessageList.Add(Resources.sNoDataToReadback);
                            BatchContext.UpdateLoggerList();
                        }                   
                    }
                    else if (Result.HasMessages)
                    {
                        // Here the failure header is always added, even when the only message is
                        // the no-data text.
                        FailedMessageList.Add(Resources.sReadbackFailedLoggers);
                        foreach (var line in (Result.Messages))
                        { 
                            string message = $"{line.Key}: {line.Value.ToString()}";
                            FailedMessageList.Add(message);

                            Log.Message("Readback failed for logger: ", message);
                        }                      
                        FailedMessageList.Add(" ");
                    }
                    // The list is reloaded once more after any returned read, so failures also
                    // refresh the batch view.
                    BatchContext.UpdateLoggerList();
                    Mediator.PostMessage(MessageKeys.FinishProcess, true);
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                    Mediator.PostMessage(MessageKeys.FinishProcess, false);
                    FailedMessageList.Add("Comms Module Error");

                }
                finally
                {
                    Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
                    // ReadBackFinished is not changed on this path; clearing Reading lets the next
                    // connection start a read.
                    ReadbackResults = true;
                    Reading = false;
                    ConnectedDevice = Device.Manager.isDeviceConnected;
                    BatchContext.DeviceConnected = ConnectedDevice;
                }
            }, token);
            readBackTask.Start();
        }

        /// <summary>
        /// A disconnect cancels any read in progress before the connection state is re-read and
        /// mirrored into BatchContext.
        /// </summary>
        [MediatorMessageSink(MessageKeys.LoggerDisconnected)]
        public void DeviceDisConnected(ConnectionArgs e)
        {

            Device.CancelReadback();
            ConnectedDevice = Device.Manager.isDeviceConnected;
            BatchContext.DeviceConnected = ConnectedDevice;

        }
        #endregion

        #endregion Mediator Callbacks
    }

    /// <summary>
    /// Wraps a raw window handle as an IWin32Window, so MessageBox.Show can take a process's main
    /// window as its owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle { get { return _hwnd; } }
    }
}
