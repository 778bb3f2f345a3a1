using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class SoundViewModel : Page
    {
        [DllImport("winmm.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern long waveOutGetNumDevs();

        #region Private fields

        /// <summary>
        /// Captured synchronization context for ObservableCollection and ContextCollection
        /// </summary>
        private SynchronizationContext m_context;
        private RelayCommand m_PlayCommand;
        private RelayCommand m_PauseCommand;
        private RelayCommand m_StopCommand;
        private ContextCollection<LoggerViewModel> m_LoggerCollection;
        private EpochViewModel m_SelectedItem;
        private bool m_NoDevices;
        private bool m_FileRemoved;
        private List<string> m_GroupNames;
        private string m_SelectedGroup;
        private DateTime m_StartDate;
        private DateTime m_EndDate;

        #endregion Private fields

        #region Public properties

        /// <summary>
        /// Command for playing a sound file. This affects the Play button.
        /// </summary>
        public RelayCommand PlayCommand
        {
            get
            {
                return m_PlayCommand;
            }
            set
            {
                m_PlayCommand = value;
                OnPropertyChanged(() => PlayCommand);
            }
        }

        /// <summary>
        /// Command for pausing a sound file. This affects the pause button.
        /// </summary>
        public RelayCommand PauseCommand
        {
            get
            {
                return m_PauseCommand;
            }
            set
            {
                m_PauseCommand = value;
                OnPropertyChanged(() => PauseCommand);
            }
        }

        /// <summary>
        /// Command for stopping a sound file. This affects the Stop button.
        /// </summary>
        public RelayCommand StopCommand
        {
            get
            {
                return m_StopCommand;
            }
            set
            {
                m_StopCommand = value;
                OnPropertyChanged(() => StopCommand);
            }
        }

        /// <summary>
        /// The logger collection that has epoches with recorded sound.
        /// </summary>
        public ContextCollection<LoggerViewModel> LoggerCollection
        {
            get
            {
                return m_LoggerCollection;
            }
            set
            {
                m_LoggerCollection = value;
                OnPropertyChanged(() => LoggerCollection);
            }
        }

        /// <summary>
        /// The flag to determine if media devices, like speakers or headphones, are unavailable.
        /// </summary>
        public bool NoDevices
        {
            get
            {
                return m_NoDevices;
            }
            set
            {
                m_NoDevices = value;
                OnPropertyChanged(() => NoDevices);
            }
        }

        /// <summary>
        /// The selected epoch that has sound.
        /// </summary>
        public EpochViewModel SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                // Recheck the output devices on every selection so the no-device warning follows
                // headphones or speakers being plugged in or removed.
                if (waveOutGetNumDevs() > 0)
                {
                    NoDevices = false;
                }
                else
                {
                    NoDevices = true;
                }

                //Stop sound from playing if the user selects a different epoch.
                if (value != null)
                {
                    SelectedItem = null;
                }

                m_SelectedItem = value;
                

                if(m_SelectedItem != null)
                {
                    // An empty or missing path leaves CanPlay and FileRemoved as they were from
                    // the previous selection.
                    if(!string.IsNullOrWhiteSpace(m_SelectedItem.SoundFilePath))
                    {
                        //Make sure sound file exists. Enable the Play button if it does exist.
                        if (File.Exists(m_SelectedItem.SoundFilePath))
                        {
                            // The file is opened only once it is known to exist, so the engine is
                            // never given a missing path.
                            AudioEngine.Instance.OpenFile(m_SelectedItem.SoundFilePath);
                            CanPlay = true;
                            FileRemoved = false;
                        }
                        else
                        {
                            CanPlay = false;
                            FileRemoved = true;
                        }
                    }
                }

                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// The flag to determine if a sound file has been removed from the computer.
        /// </summary>
        public bool FileRemoved
        {
            get
            {
                return m_FileRemoved;
            }
            set
            {
                m_FileRemoved = value;
                OnPropertyChanged(() => FileRemoved);
            }
        }

        /// <summary>
        /// Affects the Play button on the Sound Tab.
        /// </summary>
        public bool CanPlay
        {
            get
            {
                return AudioEngine.Instance.CanPlay;
            }
            set
            {
                AudioEngine.Instance.CanPlay = value;
                OnPropertyChanged(() => CanPlay);
            }
        }

        /// <summary>
        /// Affects the Pause button on the Sound Tab.
        /// </summary>
        public bool CanPause
        {
            get
            {
                return AudioEngine.Instance.CanPause;
            }
            set
            {
                AudioEngine.Instance.CanPause = value;
                OnPropertyChanged(() => CanPause);
            }
        }

        /// <summary>
        /// The groups of loggers.
        /// </summary>
        public List<string> GroupNames
        {
            get
            {
                return m_GroupNames;
            }
            set
            {
                m_GroupNames = value;
                OnPropertyChanged(() => GroupNames);
            }
        }

        /// <summary>
        /// The selected group name of logger serials.
        /// </summary>
        public string SelectedGroup
        {
            get
            {
                return m_SelectedGroup;
            }
            set
            {
                m_SelectedGroup = value;
                // Playback is stopped before the list is rebuilt, so nothing keeps playing for an
                // epoch that is no longer shown.
                AudioEngine.Instance.StopAndReset();
                GetLoggers(m_SelectedGroup);
                OnPropertyChanged(() => SelectedGroup);
            }
        }

        /// <summary>
        /// The start date for getting sound from loggers.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return m_StartDate;
            }set
            {
                m_StartDate = value;
                AudioEngine.Instance.StopAndReset();
                GetLoggers(SelectedGroup);
                OnPropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// The end date for getting the sound from loggers. 
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return m_EndDate;
            }
            set
            {
                m_EndDate = value;
                AudioEngine.Instance.StopAndReset();
                GetLoggers(SelectedGroup);
                OnPropertyChanged(() => EndDate);
            }
        }

        #endregion Public properties

        #region Constructor

        /// <param name="context">The SynchronizationContext, to be used for the construction of the ContextCollections.</param>
        public SoundViewModel(SynchronizationContext context)
            : base()
        {
            IsBusy = true;

            PageHelp = new HelpViewModels.SoundHelpViewModel();

            m_context = context;

            LoggerCollection = new ContextCollection<LoggerViewModel>(context);

            PlayCommand = new RelayCommand(
                (p) =>
                {
                    PlaySound();
                },
                (p) => { return AudioEngine.Instance.CanPlay; });

            PauseCommand = new RelayCommand(
                (p) =>
                {
                    PauseSound();
                },
                (p) => { return AudioEngine.Instance.CanPause; });

            StopCommand = new RelayCommand(
                (p) =>
                {
                    StopSound();
                },
                (p) => { return AudioEngine.Instance.CanStop; });

            // The empty BatchDetail is filled in by whichever handler answers GetSelectedGroup; a
            // batch_id of -1 after the post means no group was chosen.
            BatchDetail group = new BatchDetail();
            Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
            string selected_group = "";
            if(group.batch_id != -1)
            {
                using (var adapter = DbAdapter.GetNewAdapter())
                {
                    try
                    {
                        // If the lookup fails or the group is gone, the catch leaves
                        // selected_group empty so every logger is listed.
                        group = adapter.BatchDetails.Where(g => g.batch_id == group.batch_id).FirstOrDefault();
                        selected_group = group.description;
                        SelectedGroup = selected_group;
                    }
                    catch
                    {
                        selected_group = "";
                    }

                }
            }

            // An empty name lists all loggers and posts SelectedGroupChanged with -1.
            GetLoggers(selected_group);

            AddGroups();

            // EndDate goes first so StartDate can be set from it. Each setter reloads the loggers,
            // so the window ends up as the last 21 days, e.g. now = 22 March gives 1 March to 22
            // March.
            EndDate = DateTime.Now;
            StartDate = EndDate.AddDays(-21);

            IsBusy = false;
        }

        #endregion Constructor

        #region Private methods

        #region Get sound file methods

        /// <summary>
        /// Adds the loggers with sound file epoches to the LoggerCollection.
        /// </summary>
        /// <param name="SelectedGroupName"></param>
        private void GetLoggers(string SelectedGroupName)
        {
            using (var adapter = DbAdapter.GetNewAdapter())
            {
                // The collection is cleared first, so a group or date change shows only loggers
                // from the new query.
                LoggerCollection.Clear();
                
                //Pull up all loggers if the group name is null or empty.
                List<MicroPhocusDatabase.Logger> Loggers = adapter.Loggers.ToList();

                //Otherwise, pull up all loggers for that group name.
                if (SelectedGroupName != null && SelectedGroupName != "" && SelectedGroupName != Properties.Resources.sSelectText)
                {
                    // The group is looked up by description, so two groups with the same
                    // description resolve to the first match.
                    BatchDetail group = adapter.BatchDetails.Where(g => g.description == SelectedGroupName).FirstOrDefault();
                    // Other pages receive the numeric batch id of the chosen group; -1 below means
                    // all loggers.
                    if (group != null)
                    {
                        Loggers = group.Loggers.ToList();
                        Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)group.batch_id);
                    }
                    else
                    {
                        Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
                    }
                }
                else
                {
                    Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
                }
               
                foreach (var Serial in Loggers)
                {
                    LoggerViewModel LoggerData = new LoggerViewModel() 
                    { 
                        Serial = Serial.serial,
                        EpochList = new ContextCollection<EpochViewModel>(m_context)
                    };

                    // Only epochs with a non-empty sound file whose start lies within
                    // StartDate..EndDate, both ends included, are listed;
                    // the list is then ordered by the start time shown.
                    var EpochList = adapter.Epoches
                        .Where(p => p.logger_serial == Serial.serial && p.sound_file != null && p.sound_file != String.Empty && p.start_date_time >= StartDate && p.start_date_time <= EndDate)
                        .OrderByDescending(e => e.start_date_time);

                    foreach (var item in EpochList)
                    {
                        EpochViewModel epoch = new EpochViewModel()
                        {
                            EpochID     = item.id,
                            StartDate   = item.start_date_time.AddMinutes(15), //Changed from 1 hour to 45 minutes. Changed to 15 minutes to allow fall and spring DST.
                            LCF         = item.lcf,
                            CNV         = item.cnv,
                            SoundFilePath   = item.sound_file,
                            DisplayName     = Serial.SerialTitle
                        };

                        var pe = adapter.Epoches.Find(epoch.EpochID);
                        if (pe != null)
                        {
                            // A 45-minute epoch (2700 s) is shown 45 minutes after its start
                            // instead, e.g. a stored 02:00 is shown as 02:45.
                            if (pe.duration == 45 * 60)
                            {
                                epoch.StartDate = item.start_date_time.AddMinutes(45);
                            }
                        }
                        LoggerData.EpochList.Add(epoch);
                    }

                    var ordered = LoggerData.EpochList.OrderBy(p => p.StartDate).ToList();
                    LoggerData.EpochList.Clear();
                    LoggerData.EpochList.AddRange(ordered);

                    // Loggers with no playable epoch in the range are left out of the list.
                    if(LoggerData.EpochList.Any())
                        LoggerCollection.Add(LoggerData);
                }
            }
        }

        #endregion Get sound file methods

        #region Sound controller methods

        private void StopSound()
        {
            if (AudioEngine.Instance.CanStop)
            {
                AudioEngine.Instance.Stop();
            }
        }

        private void PauseSound()
        {
            if (AudioEngine.Instance.CanPause)
            {
                AudioEngine.Instance.Pause();
            }
        }

        private void PlaySound()
        {
            if (AudioEngine.Instance.CanPlay)
            {
                AudioEngine.Instance.Play();
            }
        }

        #endregion Sound controller methods

        /// <summary>
        /// Adds a list of group names to the page.
        /// </summary>
        public void AddGroups()
        {
            GroupNames = new List<string>();

            // The placeholder text comes first. GetLoggers treats it like an empty name, so
            // choosing it lists all loggers.
            GroupNames.Add(Properties.Resources.sSelectText);

            using (var adapter = DbAdapter.GetNewAdapter())
            {
            
            foreach(var g in adapter.BatchDetails)
            {
                GroupNames.Add(g.description);
            }
            }
            // This only defaults to the placeholder when the constructor did not already restore a
            // group. Setting it also reloads the loggers.
            if (SelectedGroup == null)
            {
                SelectedGroup = GroupNames.First();
            }

        }

        #endregion Private methods
    }
}
