/*
 * Holds the modem broadcast settings that the programming views edit, as bindable properties whose
 * setters store the value and then call OnPropertyChanged. The Configuration constructor has two
 * paths. When the configuration has a broadcast_id, it loads the matching BroadcastConfiguration
 * from a new database context and assigns it to ModemConfig. That setter copies the stored fields
 * into the properties, or resets them to defaults when given null. Otherwise the constructor
 * applies its own defaults and copies a few fields from the configuration's attached
 * BroadcastConfiguration. Some setters enforce rules between values: ModemEveryChecked sets the
 * allowed ReportPeriod range, FirstTransmission is kept after today, and CommissionDelay is kept
 * at 1 or more.
 */
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class ModemViewModel : ViewModel
    {
        #region Variables

        #region Column1
        private bool m_ModemEnabled;
        private bool m_IsSMS;
        private bool m_FrequencyEnabled;
        private String m_HostNumber;

        private String m_AlarmNumber;

        private int m_ModemRetryCount;

        private int m_ModemRetryDelay;

        private TimeSettingsViewModel m_TimeSettingsVM;
        #endregion

        #region Column2
        private int m_ModemDayOfMonth;
        #endregion

        #region Column3
        private int m_ReportPeriod;
        private int m_PeriodMin;
        private int m_PeriodMax;
        #endregion

        #region Column4
        private int m_ReportType;
        private bool m_ModemOnLeakChecked;
        private bool m_ModemOnDiagnosticChecked;
        private bool m_ModemEveryChecked;
        private DateTime m_FirstTransmission;
        #endregion

        #region Column5
        private int m_CommissionDelay;
        private String m_CommissionNumber;
        private double m_Frequency;
        #endregion

        #region Column6
        private String m_DomainName;
        private String m_Path;
        private String m_Port;
        private bool m_HTTPChecked;
        #endregion
        /// <summary>
        /// Holds -1 while no stored BroadcastConfiguration is selected; otherwise it holds the
        /// loaded record's id, cast to int.
        /// </summary>
        public int SelectedModemID = -1;

        /// <summary>
        /// The record most recently assigned through ModemConfig, or null; it is still referenced
        /// after the constructor's database context has been disposed.
        /// </summary>
        BroadcastConfiguration m_ModemConfig;
        #endregion

        #region Properties

        #region Column1
        public bool ModemEnabled
        {
            get { return m_ModemEnabled; }
            set
            {
                m_ModemEnabled = value;
                OnPropertyChanged(() => ModemEnabled);
            }
        }

        /// <summary>
        /// Only the constructor sets this, always to the opposite of ModemEnabled; the ModemConfig
        /// setter leaves it unchanged.
        /// </summary>
        public bool isSMS
        {
            get { return m_IsSMS; }
            set
            {
                m_IsSMS = value;
                OnPropertyChanged(() => isSMS);

            }
        }

        public bool FrequencyEnabled
        {
            get { return m_FrequencyEnabled; }
            set
            {
                m_FrequencyEnabled = value;
                OnPropertyChanged(() => FrequencyEnabled);
            }
        }

        public String HostNumber
        {
            get { return m_HostNumber; }
            set
            {
                m_HostNumber = value;
                OnPropertyChanged(() => HostNumber);
            }
        }

        public String AlarmNumber
        {
            get { return m_AlarmNumber; }
            set
            {
                m_AlarmNumber = value;
                OnPropertyChanged(() => AlarmNumber);
            }
        }

        public int ModemRetryCount
        {
            get { return m_ModemRetryCount; }
            set
            {
                m_ModemRetryCount = value;
                OnPropertyChanged(() => ModemRetryCount);
            }
        }

        public int ModemRetryDelay
        {
            get { return m_ModemRetryDelay; }
            set
            {
                m_ModemRetryDelay = value;
                OnPropertyChanged(() => ModemRetryDelay);
            }
        }

        public TimeSettingsViewModel TimeSettingsVM
        {
            get { return m_TimeSettingsVM; }
            set
            {
                m_TimeSettingsVM = value;
                OnPropertyChanged(() => TimeSettingsVM);
            }
        }
        #endregion

        #region Column2
        public int ModemDayOfMonth
        {
            get { return m_ModemDayOfMonth; }
            set
            {
                m_ModemDayOfMonth = value;
                OnPropertyChanged(() => ModemDayOfMonth);
            }
        }
        #endregion

        #region Column3
        public int ReportPeriod
        {
            get { return m_ReportPeriod; }
            set
            {
                m_ReportPeriod = value;
                OnPropertyChanged(() => ReportPeriod);
            }
        }

        public int PeriodMin
        {
            get { return m_PeriodMin; }
            set
            {
                m_PeriodMin = value;
                OnPropertyChanged(() => PeriodMin);
            }
        }

        public int PeriodMax
        {
            get { return m_PeriodMax; }
            set
            {
                m_PeriodMax = value;
                OnPropertyChanged(() => PeriodMax);
            }
        }
        #endregion

        #region Column4
        public int ReportType
        {
            get { return m_ReportType; }
            set
            {
                m_ReportType = value;
                OnPropertyChanged(() => ReportType);
            }
        }

        public bool ModemOnLeakChecked
        {
            get { return m_ModemOnLeakChecked; }
            set
            {
                m_ModemOnLeakChecked = value;
                OnPropertyChanged(() => ModemOnLeakChecked);
            }
        }

        public bool ModemOnDiagnosticChecked
        {
            get { return m_ModemOnDiagnosticChecked; }
            set
            {
                m_ModemOnDiagnosticChecked = value;
                OnPropertyChanged(() => ModemOnDiagnosticChecked);
            }
        }

        /// <summary>
        /// Besides storing the flag, this sets the bounds of ReportPeriod: PeriodMin is always 1,
        /// and PeriodMax is 254 when checked or 28 when unchecked.
        /// </summary>
        public bool ModemEveryChecked
        {
            get { return m_ModemEveryChecked; }
            set
            {
                m_ModemEveryChecked = value;
                PeriodMin = 1;
                if (value)
                {
                    PeriodMax = 254;
                }
                else
                {
                    PeriodMax = 28;
                    // Unchecking clamps an existing ReportPeriod into the smaller range, so a
                    // ReportPeriod of 100 becomes 28. Checking never raises ReportPeriod; it only
                    // widens the range.
                    if (ReportPeriod > PeriodMax)
                    {
                        // This assignment goes through the ReportPeriod setter, so a change
                        // notification is raised for the clamped value as well.
                        ReportPeriod = PeriodMax;
                    }
                }
                OnPropertyChanged(() => ModemEveryChecked);
            }
        }

        public DateTime FirstTransmission
        {
            get { return m_FirstTransmission; }
            set
            {
                m_FirstTransmission = value;
                // Only the date parts are compared, so any value dated today or earlier is
                // replaced by the current time plus one day. For example, a value set to today at
                // 08:00 becomes tomorrow at the current time of day.
                if (m_FirstTransmission.Date <= DateTime.Now.Date)
                {
                    m_FirstTransmission = DateTime.Now.AddDays(1);
                }
                // The notification reports the corrected value, so a binding that sent a past date
                // reads back the replacement.
                OnPropertyChanged(() => FirstTransmission);
            }
        }
        #endregion

        #region Column5
        public int CommissionDelay
        {
            get { return m_CommissionDelay; }
            set
            {
                m_CommissionDelay = value;
                // Values below 1, such as 0 or -5, are stored as 1.
                if (m_CommissionDelay < 1)
                {
                    m_CommissionDelay = 1;
                }
                OnPropertyChanged(() => CommissionDelay);
            }
        }

        public String CommissionNumber
        {
            get { return m_CommissionNumber; }
            set
            {
                m_CommissionNumber = value;
                OnPropertyChanged(() => CommissionNumber);
            }
        }

        public Double Frequency
        {
            get { return m_Frequency; }
            set
            {
                m_Frequency = value;
                OnPropertyChanged(() => Frequency);
            }
        }
        #endregion

        #region Column6
        public String DomainName
        {
            get { return m_DomainName; }
            set
            {
                m_DomainName = value;
                OnPropertyChanged(() => DomainName);
            }
        }

        public String Path
        {
            get { return m_Path; }
            set
            {
                m_Path = value;
                OnPropertyChanged(() => Path);
            }
        }

        public String Port
        {
            get { return m_Port; }
            set
            {
                m_Port = value;
                OnPropertyChanged(() => Port);
            }
        }

        public bool HTTPChecked
        {
            get { return m_HTTPChecked; }
            set
            {
                m_HTTPChecked = value;
                OnPropertyChanged(() => HTTPChecked);
            }
        }



        /// <summary>
        /// Assigning a record fills every bound property from it; assigning null restores the
        /// defaults. Both paths then turn single-space phone and commission numbers into their
        /// empty forms before ModemConfig itself is announced.
        /// </summary>
        public BroadcastConfiguration ModemConfig
        {
            get { return m_ModemConfig; }
            set
            {
               
                    m_ModemConfig = value;
                    // In this branch every nullable field read with .Value must have a value; a
                    // null retry_attempts, retry_delay, day_of_broadcast, http_checked,
                    // first_transmission, commission_delay or frequency throws
                    // InvalidOperationException.
                    if (value != null)
                    {
                        ModemEnabled = true;

                        HostNumber = m_ModemConfig.host_phone;

                        AlarmNumber = m_ModemConfig.alarm_phone;

                        ModemRetryCount = m_ModemConfig.retry_attempts.Value;

                        ModemRetryDelay = m_ModemConfig.retry_delay.Value;

                        
                        // ReportPeriod is assigned before ModemEveryChecked, so the clamp in that
                        // setter applies to it. For example, day_of_broadcast 30 with type 77
                        // leaves ReportPeriod at 28 while ModemDayOfMonth keeps 30.
                        ReportPeriod = m_ModemConfig.day_of_broadcast.Value;
                        ModemOnLeakChecked = true;
                        ModemOnDiagnosticChecked = true;
                        ModemDayOfMonth = m_ModemConfig.day_of_broadcast.Value;
                        HTTPChecked = m_ModemConfig.http_checked.Value;
                        long? type = m_ModemConfig.type;
                        // A type of 77 selects the unchecked state with a 28 maximum; any other
                        // value, including null, selects the checked state with a 254 maximum.
                        if (type == 77)
                        {
                            ModemEveryChecked = false;
                        }
                        else
                        {
                            ModemEveryChecked = true;
                        }

                        // This passes through the FirstTransmission setter, so a stored date of
                        // today or earlier is shown as tomorrow.
                        FirstTransmission = m_ModemConfig.first_transmission.Value;
                        CommissionDelay = m_ModemConfig.commission_delay.Value;
                        CommissionNumber = m_ModemConfig.commission_number;
                        // The stored frequency is divided by 10, so a stored 1234 is shown as
                        // 123.4.
                        Frequency = (double) m_ModemConfig.frequency.Value /10;
                        // Domain, path and port always come from the application settings rather
                        // than from the record.
                        DomainName = Settings.Default.ModemDomain;
                        Path = Settings.Default.ModemPath;
                        Port = Settings.Default.ModemPort;
                        SelectedModemID = (int) m_ModemConfig.id;
                    }
                    else
                    {
                        // Frequency is not reset here, so after a null assignment it keeps
                        // whatever value it had before.
                        ModemEnabled = false;
                        HostNumber = null;
                        AlarmNumber = null;
                        ModemRetryCount = 2;
                        ModemRetryDelay = 60;
                        ModemDayOfMonth = 0;
                        ReportPeriod = 1;
                        ModemOnLeakChecked = ModemOnDiagnosticChecked = true;
                        HTTPChecked = true;
                        ModemEveryChecked = true;
                        FirstTransmission = DateTime.Now.AddDays(1);
                        CommissionDelay = 2;
                        CommissionNumber = "0";

                        DomainName = Settings.Default.ModemDomain;
                        Path = Settings.Default.ModemPath;
                        Port = Settings.Default.ModemPort;

                        SelectedModemID = -1;
                    }
                    // These checks run after both branches and compare against exactly one space,
                    // so other blank strings pass through unchanged.
                    if (HostNumber == " ")
                    {
                        HostNumber = null;
                    }
                    if (AlarmNumber == " ")
                    {
                        AlarmNumber = null;
                    }
                    if (CommissionNumber == " ")
                    {
                        CommissionNumber = "0";
                    }
                    OnPropertyChanged(() => ModemConfig);
               
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The base ViewModel is set up with a fresh TimeSettingsViewModel before any broadcast
        /// settings are filled in.
        /// </summary>
        public ModemViewModel(Configuration config)
        {
            TimeSettingsVM = new TimeSettingsViewModel();

            // Through the FirstTransmission setter, the current time is immediately turned into
            // the same time tomorrow.
            FirstTransmission = DateTime.Now;
            // The context lives only for this lookup and is disposed at the end of the block.
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                if (config.broadcast_id != null)
                {
                    // If Find returns null for this id, the ModemConfig setter falls back to its
                    // default values.
                    ModemConfig = context.BroadcastConfigurations.Find(config.broadcast_id);

                    // This runs after the setter has set ModemEnabled to true, so for names
                    // containing "P" it replaces that value with SMS mode.
                    if (config.name.Contains("P") == true)
                    {
                        ModemEnabled = false;
                        isSMS = true;
                    }
                    else
                    {
                        ModemEnabled = true;
                        isSMS = false;
                    }
                }
                else
                {
                    // This triggers the setter's null branch, which sets most of the defaults
                    // again below; Frequency, which that branch skips, is set to 0 here.
                    ModemConfig = null;
                    ModemEnabled = false;
                    HostNumber = null;
                    AlarmNumber = null;
                    ModemRetryCount = 2;
                    ModemRetryDelay = 60;
                    ModemDayOfMonth = 0;
                    ReportPeriod = 1;
                    HTTPChecked = true;
                    ModemEveryChecked = true;
                    FirstTransmission = DateTime.Now.AddDays(1);
                    CommissionDelay = 2;
                    CommissionNumber = "0";
                    Frequency = 0;
                    DomainName = Settings.Default.ModemDomain;
                    Path = Settings.Default.ModemPath;
                    Port = Settings.Default.ModemPort;
                    // Only the phone number, commission values, frequency and first transmission
                    // are copied from the attached record, and ModemEnabled follows its
                    // http_checked flag.
                    if (config.BroadcastConfiguration != null)
                    {

                        ModemEnabled = config.BroadcastConfiguration.http_checked.Value;
                        isSMS = !ModemEnabled;
                        HostNumber = config.BroadcastConfiguration.host_phone;
                        CommissionNumber = config.BroadcastConfiguration.commission_number;
                        Frequency = Frequency = (double) config.BroadcastConfiguration.frequency.Value / 10;
                        CommissionDelay = config.BroadcastConfiguration.commission_delay.Value;
                        FirstTransmission = config.BroadcastConfiguration.first_transmission.Value;
                    }
                    SelectedModemID = -1;
                }
            }
        }


        /// <summary>
        /// Leaves the fields at their declared values: SelectedModemID at -1 and TimeSettingsVM
        /// null.
        /// </summary>
        public ModemViewModel() { }
    }
}
