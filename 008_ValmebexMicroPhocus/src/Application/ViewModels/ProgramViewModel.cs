/*
 * Backs a screen that edits one logger configuration and sends it to a comms device and,
 * optionally, to a list of loggers. Assigning SelectedConfig spreads the stored values into UI
 * properties and rebuilds ModemViewModel and DriveByViewModel around it; this happens with the
 * database default in the constructor and again after a device readback. The values cover epoch
 * times and thresholds, duration, CNV thresholds and one of five exclusive modes. The property
 * setters keep this state consistent by clamping values, deriving epochs 2 and 3 from epoch 1 and
 * recomputing ConfigName. Program calls SaveConfig to turn the UI state back into a new
 * Configuration, hands it to Routine on a task, and reports the outcome through
 * ProgramStatusMessage and DisplayCommsStatus; mediator messages about logger connection switch
 * programming on and off.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Valmebex.Utilities;
using System.Threading.Tasks;
using System.Windows.Input;
using Valmebex.Data;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System.Threading;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MicroPhocus.Foundation;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;
    /// <summary>
    /// ViewModel for programming logger configurations.
    /// </summary>
    /// 
    public class ProgramViewModel : WorkspaceViewModel
    {
        private const string                  TAG = "Program ViewModel";
        private System.Threading.SynchronizationContext m_context;
        //Defalut CNV threshold
        private const int DEFAULT_CNV_THRESHOLD = 20;

        /// <summary>
        /// Assigning a configuration is the one path that loads stored values into the editor.
        /// Every value goes through the matching property setter, so the clamping and derivation
        /// rules of those setters apply to loaded data as well.
        /// </summary>
        public Configuration SelectedConfig
        {

            get
            { 
                return m_SelectedConfig; 
            }
            set
            {
                // Clear all warning UI messages
                DisplayCommsStatus = false;
                ConfigNameError = false;

                // These flags are cleared before the null check, so assigning null still hides the
                // status and name-error messages but leaves the current configuration and every
                // derived value in place.
                if (value == null)
                    return;

                m_SelectedConfig = value;
                // The entity itself is renamed to the localized default name, so anything holding
                // the same object sees the new name.
                if (m_SelectedConfig.name == "Default")
                    m_SelectedConfig.name = Resources.sDefault;
                try
                {
                    


                    long guid = value.guid;
                    if(value.guid == -1)//-1 is new config, and resets the config name
                    {
                        // ConfigName set here and in the else branch is replaced by SetConfigName
                        // at the end of this setter; after that, only CreatingNewConfig and
                        // CanDeleteConfig keep the new/existing distinction.
                        ConfigName = Resources.sConfigName;
                        CreatingNewConfig = true;
                    }
                    else
                    {
                        ConfigName = value.name;
                        CreatingNewConfig = false;
                    }
                    CanDeleteConfig = true;
                    if (guid == 0)//0 is the default config
                    {
                        CanDeleteConfig = false;
                    }
                    

                    // duration is in seconds; DurationTimespan's setter clamps it to 1 minute–5
                    // hours and reruns the Epoch1StartDate setter.
                    DurationTimespan = TimeSpan.FromSeconds(value.duration);
                    // DurationDate's setter derives DurationTimespan from its time of day, so this
                    // line sets the duration to 15 minutes (00:15 → 15 min), following the value
                    // assigned on the previous line.
                    DurationDate = new DateTime(2000, 1, 1, 0, 15, 0);
                    SecondsPerHistogram = (int)value.max_seconds_histogram;

                    int epochNumber = 0;
                    // The Epoch2Enabled and Epoch3Enabled setters recompute the epoch 2 and 3
                    // start times from epoch 1 as they run.
                    Epoch2Enabled = Epoch3Enabled = true;
                    this.TH2 = value.TH2;
                    this.TH3 = value.TH3;
                    this.TH4 = value.TH4;
                    if (value.EpochConfigurations.Any())
                    {
                        // Epochs are sorted by start hour only, and the sort keeps stored order
                        // within the same hour. The first becomes epoch 1, the second epoch 2, and
                        // every further one overwrites epoch 3. A null start_time or Threshold
                        // throws on .Value; the outer catch swallows that and skips the rest,
                        // including mode setup.
                        foreach (EpochConfiguration e in value.EpochConfigurations.OrderBy(e => e.start_time.Value.Hour))
                        {

                            if (epochNumber == 0)
                            {
                                Epoch1StartDate = e.start_time.Value;
                                // Epoch1Threshold's setter clamps to 1–99 and copies the value
                                // into Epoch2Threshold and Epoch3Threshold. Those only get their
                                // own values if the later branches run.
                                Epoch1Threshold = e.Threshold.Value;
                            }
                            else if (epochNumber == 1)
                            {
                                Epoch2Enabled = true;
                                // Epoch2StartDate's setter discards the assigned value and stores
                                // epoch 1 plus one hour; epoch 3 is likewise derived from epoch 2.
                                // As a result, stored start times of later epochs are replaced by
                                // derived ones.
                                Epoch2StartDate = e.start_time.Value;
                                Epoch2Threshold = e.Threshold.Value;
                            }
                            else
                            {
                                Epoch3Enabled = true;
                                Epoch3StartDate = e.start_time.Value;
                                Epoch3Threshold = e.Threshold.Value;
                            }
                            epochNumber++;
                        }
                    }
                    else
                    {
                        //Get epochs from config name
                        try
                        {
                            // parse number from name
                            string time = value.name.Replace('S', ' ').Trim();
                            //replace H with a :
                            time = time.Replace('H', ':').Trim();
                            // Fallback for configurations without epoch rows, reading the time
                            // back from a generated name. "S06H30" loses its S and is trimmed to
                            // "06H30", then becomes "06:30", which parses as 06:30 today. A name
                            // holding any other letter fails to parse, and the empty catch leaves
                            // epoch 1 unchanged.
                            Epoch1StartDate = Convert.ToDateTime(time);
                        }
                        catch { }

                    }


                    try
                    {
                        // Both helper view models are rebuilt from the new configuration before
                        // any mode setter runs, since ModemMode, SmsMode and EnigmaMode write into
                        // them.
                        ModemVM = new ModemViewModel(SelectedConfig);
                        DriveByVM = new DriveByViewModel(SelectedConfig);

                        SurveyMode = false;
                        // survey_mode is nullable, and a null value throws here into the empty
                        // catch. Otherwise the mode is picked in the order survey, modem, SMS,
                        // permanent, and each chosen setter switches the other modes off.
                        if (value.survey_mode.Value)
                        {
                            SurveyMode = true;
                        }
                        else if (ModemVM.ModemEnabled)
                        {
                            // Choosing modem or SMS mode also moves ModemVM.FirstTransmission to
                            // one day from now, replacing the loaded value.
                            ModemMode = true;
                        }
                        else if (ModemVM.isSMS)
                        {
                            SmsMode = true;
                        }
                        else
                        {
                            PermanentMode = true;
                        }
                    }
                    catch
                    { }
                }
                catch
                { }
                // These run after the try blocks, so even a partly loaded configuration leaves the
                // editor editable, with a name computed from whatever state was reached.
                canEdit = true;
                SetConfigName();
                OnPropertyChanged(() => SelectedConfig);
            }
        }
        string m_ConfigName;
        public string ConfigName
        {
            get
            {
                return m_ConfigName;
            }
            set
            {
                m_ConfigName = value;
                OnPropertyChanged(() => ConfigName);
            }
        }


       public CommandViewModel ProgramCommand
        {
            get
            {
                return m_ProgramCommand;
            }
            set
            {
                m_ProgramCommand = value;
                OnPropertyChanged(() => ProgramCommand);
            }
        }
        public CommandViewModel LoadCommand
        {
            get
            {
                return m_LoadCommand;
            }
            set
            {
                m_LoadCommand = value;
                OnPropertyChanged(() => LoadCommand);
            }
        }

        bool m_SurveyMode;
        /// <summary>
        /// The five mode flags are kept exclusive only when one is set true, because only then does
        /// its setter clear the others. Setting a flag false changes nothing else, so all five can
        /// end up false.
        /// </summary>
        public bool SurveyMode
        {
            get
            {
                return m_SurveyMode;
            }
            set
            {
                m_SurveyMode = value;
                // C# evaluates chained assignments right to left, so EnigmaMode is cleared first
                // and ModemMode later. By the time ModemMode's setter runs, ShowModem is already
                // false, and copying it leaves ModemVM.ModemEnabled false.
                if (m_SurveyMode)
                {  PermanentMode = ModemMode = SmsMode = ShowModem = EnigmaMode = false; }
                
                OnPropertyChanged(() => SurveyMode);
            }
        }

        bool m_PermanentMode;
        public bool PermanentMode
        {
            get
            {
                return m_PermanentMode;
            }
            set
            {
                m_PermanentMode = value;
                // Same right-to-left order as in SurveyMode. ShowModem is cleared before
                // ModemMode, so ModemVM.ModemEnabled ends false, and SmsMode's setter clears
                // ModemVM.isSMS.
                if (m_PermanentMode)
                { ModemMode = SurveyMode = SmsMode = ShowModem = EnigmaMode = false; } 
                
                OnPropertyChanged(() => PermanentMode);
            }
        }

        bool m_ShowModem;
        /// <summary>
        /// Only a display flag here, but the ModemMode and EnigmaMode setters copy it into
        /// ModemVM.ModemEnabled. Its value at that moment therefore decides whether the modem is
        /// enabled.
        /// </summary>
        public bool ShowModem
        {
            get
            {
                return m_ShowModem;
            }
            set
            {
                m_ShowModem = value;
                OnPropertyChanged(() => ShowModem);
            }
        }
        

        bool m_ModemMode;
        /// <summary>
        /// Needs DriveByVM and ModemVM to be non-null even when set false, because both are written
        /// unconditionally; the full constructor and SelectedConfig create them before any mode is
        /// set.
        /// </summary>
        public bool ModemMode
        {
            get
            {
                return m_ModemMode;
            }
            set
            {
                m_ModemMode = value;
                // Drive-by only learns whether modem mode is off, not which other mode is on.
                DriveByVM.NotModem = !value;
                if (m_ModemMode) {
                    ShowModem = true;
                    // ShowModem is set true first, so clearing EnigmaMode in this chain (which
                    // happens first) copies true rather than false into ModemVM.ModemEnabled.
                    PermanentMode = SurveyMode = SmsMode = EnigmaMode = false;
                    // The first transmission is reset to 24 hours from now each time this mode is
                    // chosen, including when a configuration is loaded.
                    ModemVM.FirstTransmission = DateTime.Now.AddDays(1);
                }
                // Runs for true and for false. When another mode's setter clears ModemMode, this
                // copies the already cleared ShowModem into ModemEnabled.
                ModemVM.ModemEnabled = ShowModem;
                ModemVM.FrequencyEnabled = EnigmaMode;
                OnPropertyChanged(() => ModemMode);
            }
        }

        bool m_SmsMode;
        public bool SmsMode
        {
            get
            {
                return m_SmsMode;
            }
            set
            {
                m_SmsMode = value;
                // isSMS follows the flag in both directions; this is how SetConfigName and
                // SaveConfig see SMS mode.
                ModemVM.isSMS = value;
                if (value)
                {
                    ShowModem = true;
                    PermanentMode = SurveyMode = ModemMode = EnigmaMode = false;
                    // Must come after the chain above: clearing EnigmaMode and ModemMode copies
                    // ShowModem, now true, into ModemVM.ModemEnabled. This line turns it back off,
                    // so SMS and modem are not both enabled when this setter ends.
                    ModemVM.ModemEnabled = false;
                    ModemVM.FirstTransmission = DateTime.Now.AddDays(1);
                }
                OnPropertyChanged(() => SmsMode);
            }
        }

        bool m_EnigmaMode;
        public bool EnigmaMode
        {
            get
            {
                return m_EnigmaMode;
            }
            set
            {
                m_EnigmaMode = value;
                if (value) {
                    ShowModem = true;
                    // Clearing SmsMode here sets ModemVM.isSMS false. The two lines below then
                    // enable the modem, and FrequencyEnabled follows EnigmaMode wherever it is
                    // assigned.
                    PermanentMode = SurveyMode = ModemMode = SmsMode = false; 
                }
                ModemVM.ModemEnabled = ShowModem;
                ModemVM.FrequencyEnabled = EnigmaMode;
                OnPropertyChanged(() => EnigmaMode);
            }
        }

        /// <summary>
        /// Copied into the saved configuration's auto_readback by SaveConfig.
        /// </summary>
        bool m_AutoReadback;
        public bool AutoReadback
        {
            get
            {
                return m_AutoReadback;
            }
            set
            {
                m_AutoReadback = value;
                OnPropertyChanged(() => AutoReadback);
            }

        }


        bool m_CanAuto;
        public bool CanAuto
        {
            get
            {
                return m_CanAuto;
            }
            set
            {
                m_CanAuto = value;
                OnPropertyChanged(() => CanAuto);
            }

        }
        bool m_DisplayModem;
        public bool DisplayModem
        {
            get
            {
                return m_DisplayModem;
            }
            set
            {
                m_DisplayModem = value;
                OnPropertyChanged(() => DisplayModem);
            }
        }


        /// <summary>
        /// False only for the default configuration (guid 0), as set by SelectedConfig.
        /// </summary>
        bool m_CanDeleteConfig;
        public bool CanDeleteConfig
        {
            get
            {
                return m_CanDeleteConfig;
            }
            set
            {
                m_CanDeleteConfig = value;
                OnPropertyChanged(() => CanDeleteConfig);
            }
        }

        DriveByViewModel m_DriveByVM;
        public DriveByViewModel DriveByVM
        {
            get
            {
                return m_DriveByVM;
            }
            set
            {
                m_DriveByVM = value;
                OnPropertyChanged(() => DriveByVM);
            }
        }
        ModemViewModel m_ModemVM;
        public ModemViewModel ModemVM
        {
            get
            {
                return m_ModemVM;
            }
            set
            {
                m_ModemVM = value;
                OnPropertyChanged(() => ModemVM);
            }
        }

        /// <summary>
        /// Does the actual device and logger programming in Program. Neither constructor sets it,
        /// so it must be assigned before Program runs.
        /// </summary>
        IPhocusRoutine m_Routine;
        public IPhocusRoutine Routine
        {
            get
            {
                return m_Routine;
            }
            set
            {
                m_Routine = value;
                OnPropertyChanged(() => Routine);
            }
        }

        /// <summary>
        /// Filled by the full constructor with Logger entities looked up by each logger view
        /// model's serial.
        /// </summary>
        public List<Logger> LoggerProgramList { get; set; }
        /// <summary>
        /// Loggers to program. When this is null or empty, Program programs only the comms device.
        /// </summary>
        public List<LoggerViewModel> LoggerVMList { get; set; }
        Configuration m_SelectedConfig;
        CommandViewModel m_ProgramCommand;
        CommandViewModel m_LoadCommand;

        #region Class Variables

        //defaults
        const int DEFAULT_THRESHOLD = 20;

        //member properties
        int m_Epoch1Threshold;
        int m_Epoch2Threshold;
        int m_Epoch3Threshold;
        /// <summary>
        /// Backing fields for the epoch and duration properties. Write them through the properties
        /// so clamping and the epoch 2/3 derivation run.
        /// </summary>
        DateTime m_Epoch1StartDate;
        DateTime m_Epoch2StartDate;
        DateTime m_Epoch3StartDate;
        bool m_Epoch2Enabled;
        bool m_Epoch3Enabled;
        DateTime m_DurationDate;
        TimeSpan m_DurationTimespan;
        int m_SecondsPerHistogram;
#endregion
        #region UI Properties

        /// <summary>
        /// Clamped to 1–99 (150 → 99, 0 → 1) and copied to epochs 2 and 3, overwriting any
        /// per-epoch thresholds. Assigning Epoch1StartDate to itself reruns its setter, which calls
        /// SetConfigName, because a threshold other than the default adds "C" to the name.
        /// </summary>
        public int Epoch1Threshold { get { return m_Epoch1Threshold; } set { m_Epoch1Threshold = value; if (m_Epoch1Threshold > 99) m_Epoch1Threshold = 99; if (m_Epoch1Threshold < 1) m_Epoch1Threshold = 1; Epoch2Threshold = m_Epoch1Threshold; Epoch3Threshold = m_Epoch1Threshold; Epoch1StartDate = Epoch1StartDate; OnPropertyChanged(() => Epoch1Threshold); } }
        /// <summary>
        /// Unlike epoch 1, no range is enforced here.
        /// </summary>
        public int Epoch2Threshold { get { return m_Epoch2Threshold; } set { m_Epoch2Threshold = value; OnPropertyChanged(() => Epoch2Threshold); } }
        public int Epoch3Threshold { get { return m_Epoch3Threshold; } set { m_Epoch3Threshold = value; OnPropertyChanged(() => Epoch3Threshold); } }

        /// <summary>
        /// Returns or sets start date for epoch 1
        /// </summary>
        public DateTime Epoch1StartDate
        {
            get
            {
                return m_Epoch1StartDate;
            }
            set
            {
                // A start whose first epoch would run past midnight is rejected silently: the
                // field keeps its old value and no change is raised. Example: 23:50 with a
                // 15-minute duration ends at 00:05, which is earlier, so it is rejected.
                if (TimespanCrossesMidnight(value, DurationTimespan))
                {
                    return;
                }
                // Starts from 00:00 to 00:05 inclusive fall inside the logger maintenance window
                // and move to 00:06 of the same day; for example, 00:03 becomes 00:06.
                m_Epoch1StartDate = value.TimeOfDay >= TimeSpan.Zero && value.TimeOfDay <= LOGGER_MAINTENANCE ? value.Subtract(value.TimeOfDay).AddMinutes(6) : value;
                if (value.Hour == 0 && value.Minute > 6)
                {
                    m_Epoch1StartDate = value;
                }
                // When two or three durations from this start would cross midnight, epochs 2 and 3
                // are switched on; this setter never switches them off.
                if (TimespanCrossesMidnight(m_Epoch1StartDate, TimeSpan.FromTicks(DurationTimespan.Ticks * 2)))
                {
                    Epoch2Enabled = true;
                }
                if (TimespanCrossesMidnight(m_Epoch1StartDate, TimeSpan.FromTicks(DurationTimespan.Ticks * 3)))
                {
                    Epoch3Enabled = true;
                }

                //restrict to 20 for modem and 21 otherwise
                int restricted = 0;
                // ModemVM is still null while the constructor's first SelectedConfig load runs the
                // duration setter, hence the check.
                if (ModemVM != null  && ModemVM.ModemEnabled)
                {
                    restricted = 20;
                }
                else
                {
                    restricted = 21;
                }
                // An hour above the limit is moved to the limit with its minutes kept: 22:30
                // becomes 20:30 with the modem enabled and 21:30 otherwise.
                if (m_Epoch1StartDate.Hour > restricted)
                {
                    m_Epoch1StartDate = m_Epoch1StartDate.AddHours(-m_Epoch1StartDate.Hour);
                    m_Epoch1StartDate = m_Epoch1StartDate.AddHours(restricted);
                }
                // Self-assignment reruns the chain: epoch 2 becomes epoch 1 plus one hour and
                // epoch 3 one hour after that, so 06:30 gives 07:30 and 08:30.
                Epoch2StartDate = Epoch2StartDate;
                OnPropertyChanged(() => Epoch1StartDate);
                // The name ends with the epoch 1 time, so it is rebuilt on every change.
                SetConfigName();
            }
        }
        /// <summary>
        /// Returns start date for epoch 2, one hour after epoch 1
        /// </summary>
        public DateTime Epoch2StartDate
        {
            get
            {
                return m_Epoch2StartDate;
            }
            set
            {
                // The assigned value is ignored. Any write, including those from SelectedConfig
                // and Epoch2Enabled, just recomputes from epoch 1 and then cascades to epoch 3.
                m_Epoch2StartDate = Epoch1StartDate.AddHours(1);
                Epoch3StartDate = Epoch3StartDate;
                OnPropertyChanged(() => Epoch2StartDate);
            }
        }


        /// <summary>
        /// Returns start date for epoch 3, one hour after epoch 2
        /// </summary>
        public DateTime Epoch3StartDate
        {
            get
            {
                return m_Epoch3StartDate;
            }
            set
            {
                // Also ignores the assigned value and derives from epoch 2.
                m_Epoch3StartDate = Epoch2StartDate.AddHours(1);
                OnPropertyChanged(() => Epoch3StartDate);
            }
        }

        public bool Epoch2Enabled
        {
            get
            {
                return m_Epoch2Enabled;
            }
            set
            {
                m_Epoch2Enabled = value;
                OnPropertyChanged(() => Epoch2Enabled);
                // Epoch2StartDate's setter discards the duration-based value passed here, so the
                // only effect is to recompute epochs 2 and 3 from epoch 1.
                Epoch2StartDate = Epoch1StartDate.Add(DurationTimespan);
            }
        }
        public bool Epoch3Enabled
        {
            get
            {
                return m_Epoch3Enabled;
            }
            set
            {
                m_Epoch3Enabled = value;
                OnPropertyChanged(() => Epoch3Enabled);
                // As with epoch 2, the passed value is discarded, and epoch 3 is set to epoch 2
                // plus one hour.
                Epoch3StartDate = Epoch2StartDate.Add(DurationTimespan);
            }
        }

        /// <summary>
        /// Should only be useful in the UI
        /// </summary>
        public DateTime DurationDate { get { return m_DurationDate; } set { m_DurationDate = value; if (m_DurationDate.Hour > 5) m_DurationDate = new DateTime(m_DurationDate.Year, m_DurationDate.Month, m_DurationDate.Day, 5, 0, 0); if (m_DurationDate.Hour > 4 && m_DurationDate.Minute > 0) m_DurationDate = new DateTime(m_DurationDate.Year, m_DurationDate.Month, m_DurationDate.Day, 5, 0, 0); if (m_DurationDate.Hour == 0 && m_DurationDate.Minute == 0) m_DurationDate = new DateTime(m_DurationDate.Year, m_DurationDate.Month, m_DurationDate.Day, 0, 1, 0); DurationTimespan = m_DurationDate.TimeOfDay; OnPropertyChanged(() => DurationDate); OnPropertyChanged(() => Epoch1StartDate); } }
        /// <summary>
        /// Set directly or through DurationDate. That setter first limits the time of day to
        /// 00:01–05:00 (06:10 → 05:00, 05:20 → 05:00, 00:00 → 00:01), then passes it here.
        /// </summary>
        public TimeSpan DurationTimespan
        {
            get
            {
                return m_DurationTimespan;
            }
            set
            {
                m_DurationTimespan = value;
                // Clamped to DURATION_MIN..DURATION_MAX; for example, 30 seconds becomes 1 minute
                // and 6 hours becomes 5 hours.
                if (value < DURATION_MIN)
                {
                    m_DurationTimespan = DURATION_MIN;
                }
                if (value > DURATION_MAX)
                {
                    m_DurationTimespan = DURATION_MAX;
                }
                //recalculate epoch2 and epoch3 start times
                Epoch1StartDate = Epoch1StartDate;
                // The Epoch1StartDate setter that ran just before this may have kept the old
                // start, if the new duration would make epoch 1 cross midnight.
                OnPropertyChanged(() => DurationTimespan);
            }
        }
        /// <summary>
        /// Loaded from max_seconds_histogram and written back unchanged by SaveConfig; no range is
        /// enforced.
        /// </summary>
        public int SecondsPerHistogram { get { return m_SecondsPerHistogram; } set { m_SecondsPerHistogram = value; OnPropertyChanged(() => SecondsPerHistogram); } }

        bool m_programCommsMessage;
        /// <summary>
        /// Result of programming the loggers; CommsProgramSuccess holds the comms device result.
        /// Both are set from Program's task.
        /// </summary>
        public bool ProgramSuccess { get { return m_programCommsMessage; } set { m_programCommsMessage = value; OnPropertyChanged(() => ProgramSuccess); } }

        bool m_CommsProgramSuccess;
        public bool CommsProgramSuccess { get { return m_CommsProgramSuccess; } set { m_CommsProgramSuccess = value; OnPropertyChanged(() => CommsProgramSuccess); } }

        string m_ProgramStatusMessage;
        /// <summary>
        /// Built line by line in Program, each line ending in CRLF.
        /// </summary>
        public string ProgramStatusMessage { get { return m_ProgramStatusMessage; } set { m_ProgramStatusMessage = value; OnPropertyChanged(() => ProgramStatusMessage); } }

        bool m_DisplayCommsStatus;
        /// <summary>
        /// Shows ProgramStatusMessage. Many setters clear it, including every Epoch1StartDate
        /// change via TimespanCrossesMidnight, so any epoch or duration edit hides the last result.
        /// </summary>
        public bool DisplayCommsStatus { get { return m_DisplayCommsStatus; } set { m_DisplayCommsStatus = value; OnPropertyChanged(() => DisplayCommsStatus); } }

        bool m_Epoch1Error;
        public bool Epoch1Error { get { return m_Epoch1Error; } set { m_Epoch1Error = value; OnPropertyChanged(() => Epoch1Error); } }

        bool m_Epoch2Error;
        public bool Epoch2Error
        { get { return m_Epoch2Error; } set { m_Epoch2Error = value; OnPropertyChanged(() => Epoch2Error); } }

        bool m_Epoch3Error;
        public bool Epoch3Error
        { get { return m_Epoch3Error; } set { m_Epoch3Error = value; OnPropertyChanged(() => Epoch3Error); } }

        bool m_ConfigNameError;
        /// <summary>
        /// Set by SaveConfig when the computed name equals the placeholder or default name; cleared
        /// when a configuration is selected.
        /// </summary>
        public bool ConfigNameError
        { get { return m_ConfigNameError; } set { m_ConfigNameError = value; OnPropertyChanged(() => ConfigNameError); } }

        /// <summary>
        /// DURATION_MIN and DURATION_MAX bound DurationTimespan. LOGGER_MAINTENANCE is the span
        /// after midnight in which epoch 1 may not start.
        /// </summary>
        static TimeSpan DURATION_MIN = TimeSpan.FromMinutes(1);
        static TimeSpan DURATION_MAX = TimeSpan.FromHours(5);
        static TimeSpan LOGGER_MAINTENANCE = TimeSpan.FromMinutes(5);

        bool m_CanEdit;
        public bool canEdit
        {
            get { return m_CanEdit; }
            set { m_CanEdit = value;
                OnPropertyChanged(() => canEdit);
            }
        }


        bool m_canProgram;
        /// <summary>
        /// Set true by the full constructor and on logger connection, and false on disconnection.
        /// </summary>
        public bool canProgram
        {
            get { return m_canProgram; }
            set { m_canProgram = value;
                OnPropertyChanged(() => canProgram);
            }
        }

        /// <summary>
        /// Set when a device readback throws, and reset at the start of each readback.
        /// </summary>
        bool m_DisplayReadbackerror;
        public bool DisplayReadBackError
        {
            get { return m_DisplayReadbackerror; }
            set { m_DisplayReadbackerror = value; OnPropertyChanged(() => DisplayReadBackError); }
        }

        #endregion

        /// <summary>
        /// Field defaults for the three CNV thresholds. The full constructor later sets them to 17,
        /// 18 and 19.
        /// </summary>
        int m_TH2 = DEFAULT_CNV_THRESHOLD, m_TH4 = DEFAULT_CNV_THRESHOLD, m_TH3 = DEFAULT_CNV_THRESHOLD;

        /// <summary>
        /// Stored without range checks and copied to the configuration's TH2–TH4 by SaveConfig.
        /// </summary>
        public int TH2
        {
            get { return m_TH2; }
            set {
                m_TH2 = value;
                OnPropertyChanged(() => TH2);
            }
        }
        public int TH4
        {
            get { return m_TH4; }
            set
            {
                m_TH4 = value;
                OnPropertyChanged(() => TH4);
            }
        }
        public int TH3
        {
            get { return m_TH3; }
            set
            {
                m_TH3 = value;
                OnPropertyChanged(() => TH3);
            }
        }

        /// <summary>
        /// Exposes the constant for binding. SetConfigName compares Epoch1Threshold with the same
        /// value to decide on the "C" letter.
        /// </summary>
        public int DefaultCNVThreshold
        {
            get
            {
                return DEFAULT_CNV_THRESHOLD;
            }
        }

        /// <summary>
        /// Set true when the selected configuration has guid -1.
        /// </summary>
        private bool CreatingNewConfig;

        /// <summary>
        /// Order matters here. Commands are created first. Nameless configurations are purged
        /// before the default configuration (guid 0) is loaded with its epochs. The assignments
        /// after the using block then override several values that SelectedConfig loaded.
        /// </summary>
        public ProgramViewModel(SynchronizationContext context, Configuration SavedConfig = null, List<LoggerViewModel> LoggerList = null)
        {
            m_context = context;
            LoggerVMList = LoggerList;

            ProgramCommand = new CommandViewModel
                {
                   DisplayName = Resources.sProgramTitle,
                   Description = Resources.sProgramTooltip,
                   Command = new RelayCommand((p) => Program())
                };

            LoadCommand = new CommandViewModel
                {
                   DisplayName = Resources.sLoadConfig,
                   Description = Resources.sLoadConfig,
                   Command = new RelayCommand((p) => ReadFromCommsDevice())
                };

            LoggerProgramList = new List<Logger>();
            using (MicroPhocusEntities dbContext = DbAdapter.GetNewAdapter())
            {
                if(LoggerList != null)
                {
                    foreach(LoggerViewModel viewModel in LoggerList)
                    {
                        // Each logger view model's serial is used as the primary key for Find on
                        // the Loggers table.
                        LoggerProgramList.Add(dbContext.Loggers.Find(viewModel.Serial));
                        
                    }
                }
                // Runs before loading, so nameless configuration rows are already deleted.
                BadConfigs(dbContext);
                // Include loads the epoch rows together with the configuration, for the epoch loop
                // in the SelectedConfig setter.
                this.SelectedConfig = dbContext.Configurations.Include("EpochConfigurations").FirstOrDefault(p => p.guid == 0);
                // Without a default configuration a blank one is kept, and the modem and drive-by
                // view models that the mode setters below write into are made from it.
                if (SelectedConfig == null)
                {
                    m_SelectedConfig = new Configuration();
                    ModemVM = new ModemViewModel(SelectedConfig);
                    DriveByVM = new DriveByViewModel(SelectedConfig);
                }
            }
            ProgramSuccess = false;
            CommsProgramSuccess = 
            CreatingNewConfig =
            ConfigNameError =
            Epoch3Error =
            Epoch2Error =
            Epoch1Error = false;
            // These replace the TH2–TH4 loaded from the default configuration: 20 - 3 = 17, then
            // 18 and 19.
            TH2 = DEFAULT_CNV_THRESHOLD -3;
            TH3 = DEFAULT_CNV_THRESHOLD -2;
            TH4 = DEFAULT_CNV_THRESHOLD -1;
            canProgram = true;
            // Permanent mode overrides whichever mode the default configuration selected and,
            // through the mode setters, leaves ModemVM.ModemEnabled and isSMS false.
            PermanentMode = true;
        }
        /// <summary>
        /// Leaves all view models, commands and lists null. Every mode setter that runs its chain
        /// or touches ModemVM throws until ModemVM and DriveByVM exist.
        /// </summary>
        public ProgramViewModel()
        {
        }

        /// <summary>
        /// Builds the configuration on the calling thread, then programs on a started task. Results
        /// are published only through bound properties and a toast.
        /// </summary>
        public virtual void Program()
        {
            Configuration config;
            try
            {
                // A FormatException here comes from parsing the modem port; in that case nothing
                // is sent and the status shows the failure.
                config = SaveConfig();
            }
            catch (FormatException ex)
            {
                ProgramStatusMessage = Resources.sConfigProgrammingFailed + " -" + ex.Message;
                DisplayCommsStatus = true;
                return;
            }

            // Everything in this lambda runs inside the started task, so its property writes raise
            // change notifications from whatever thread the task scheduler picks.
            Task t = new Task(()=> 
            {
                Toast m = new Toast();
                m.DisplayName = Resources.sProgramming;
                Mediator.PostMessage(MessageKeys.ShowToast, m);
                try
                {
                    // One Result is shared by both Routine calls, so messages from the comms
                    // device and from the loggers end up in the same collection.
                    RoutineResult Result = new RoutineResult();
                    List<int> serialList = new List<int>();
                    if(LoggerVMList != null && LoggerVMList.Count != 0)
                    {
                        foreach(LoggerViewModel logger in LoggerVMList)
                        {
                            serialList.Add((int)logger.Serial);
                        }
                        // The comms device is programmed first, then the loggers. Each success is
                        // stored separately, and the logger call runs even if the first call
                        // fails.
                        CommsProgramSuccess = Routine.Program(serialList, config,ref Result);
                        ProgramSuccess = Routine.ProgramLoggers(serialList, ref Result);
                        
                    }
                    else
                    {
                        // With no loggers the serial list is empty and only the comms device is
                        // programmed; ProgramSuccess keeps its previous value.
                        CommsProgramSuccess = Routine.Program(serialList, config, ref Result);
                    }
                    
                    // The first status line always reports the comms device. With loggers, a
                    // second line follows, and in both branches each Result message then adds a
                    // line as key, dash, text.
                    if (CommsProgramSuccess)
                    {
                        ProgramStatusMessage = Resources.sCommsDevice_Label + " - " + Resources.sConfigProgrammingSuccess + "\r\n";
                    }
                    else
                    {
                        ProgramStatusMessage = Resources.sCommsDevice_Label + " - "  +Resources.sConfigProgrammingFailed + "\r\n";
                    }
                    
                    if(LoggerVMList != null && LoggerVMList.Count != 0)
                    {
                        if (ProgramSuccess)
                        {
                            ProgramStatusMessage += Resources.sLoggersLabel + " - " + Resources.sConfigProgrammingSuccess + "\r\n";
                        }
                        else
                        {
                            ProgramStatusMessage += Resources.sLoggersLabel + " - " + Resources.sConfigProgrammingFailed + "\r\n";
                        }
                        if(Result.HasMessages)
                        {
                            foreach(KeyValuePair<string, StringBuilder> kv in Result.Messages)
                            {
                                // A null message builder yields empty text after the dash.
                                ProgramStatusMessage += kv.Key + "-" + kv.Value?.ToString() + "\r\n";
                            }
                        }
                    }
                    else
                    {
                        if(Result.HasMessages)
                        {
                            foreach (KeyValuePair<string, StringBuilder> kv in Result.Messages)
                            {
                                ProgramStatusMessage += kv.Key + "-" + kv.Value?.ToString() + "\r\n";
                            }
                        }
                    }
                    
                    
                    DisplayCommsStatus = true;
                }
                catch (Exception ex)
                {
                    // Any exception from the routines, including one from a null Routine, replaces
                    // the whole status with a single failure line.
                    ProgramStatusMessage = Resources.sConfigProgrammingFailed + " -" +ex.Message;
                    DisplayCommsStatus = true;
                }
            });
            t.Start();
            
        }

        /// <summary>
        /// Calculate config name and assign it
        /// </summary>
        public void SetConfigName() 
        {   
            // The name is a letter code plus the epoch 1 start: D for drive-by, M for modem or
            // else P for SMS, C for a non-default threshold, E for survey, and S when none apply.
            // For example, modem with threshold 25 at 06:30 gives "MC06H30"; nothing special at
            // 06:30 gives "S06H30".
            StringBuilder str = new StringBuilder();
            //DriveBy m
            if(DriveByVM != null && DriveByVM.DriveByEnabled) str.Append("D");
            
            if(ModemVM != null)
            {
                if(ModemVM.ModemEnabled)
                {
                    str.Append("M");
                }else if(ModemVM.isSMS)
                {
                    str.Append("P");
                }
            }
            if (Epoch1Threshold != DEFAULT_CNV_THRESHOLD) str.Append("C");
            //Survey m
            if (SurveyMode) str.Append("E");

            if (str.Length == 0) str.Append("S");
            // 'H' is a literal in the format string, giving e.g. 21H05. The SelectedConfig
            // fallback relies on this shape to read the time back.
            ConfigName = str.ToString() + Epoch1StartDate.ToString("HH'H'mm");
        }

        /// <summary>
        /// Returns a new Configuration built from the UI state without saving it, or null when the
        /// name check fails. It also writes blank-number defaults and the selected modem ID back
        /// into ModemVM.
        /// </summary>
        public Configuration SaveConfig() 
        {
            // Clear all warning UI messages
            DisplayCommsStatus =  false;
            SetConfigName();
            if (ConfigName == Resources.sConfigName ||ConfigName == Resources.sDefault) 
            {
                ConfigNameError = true;
            }
            else
            {
                ConfigNameError = false;
                // duration is set from this fixed interval in seconds rather than from
                // DurationTimespan: 15 × 60 = 900, or 2700 in survey mode.
                int interval = 15 * 60;
                if(SurveyMode)
                {
                    interval *= 3;
                }
                // The guid comes from a new Random, in the range 0–999.
                int guid = new Random().Next(0,1000);
                Configuration c = new Configuration()
                {
                    name = ConfigName,
                    guid = guid,
                    duration = interval,
                    max_seconds_histogram = SecondsPerHistogram,
                    auto_readback = AutoReadback,
                    survey_mode = SurveyMode,
                    threshold = Epoch1Threshold
                };

                //Drive by setting
                DrivebyConfiguration dr;
                c.driveby_id = 1;
                if (DriveByVM.DriveByEnabled)
                {
                    
                    dr = new DrivebyConfiguration();
                    dr.id = 1;
                    // This initializer replaces the object created just above, so only the members
                    // listed here are set on the drive-by configuration that is stored.
                    dr = new DrivebyConfiguration()
                    {
                        start_time = DriveByVM.DriveByStartTime,
                        end_time = DriveByVM.DriveByEndTime,
                        interval = DriveByVM.IntervalSeconds,
                        enabled = true,
                        days = DriveByVM.GetDriveByDays()
                    };
                    c.DrivebyConfiguration = dr;
                    c.driveby_id = dr.id;
                }
                else
                {
                    // A disabled drive-by still gets a configuration: id 1, no days, interval 5,
                    // and a placeholder window of 08:00–12:00 today.
                    c.DrivebyConfiguration = new DrivebyConfiguration()
                    {
                        days = 0,
                        enabled = false,
                        interval = 5,
                        id = 1,
                        end_time = DateTime.Now.Date.AddHours(12),//placeholder
                        start_time = DateTime.Now.Date.AddHours(8),//placeholder
                    };
                }


                
                
                //Modem settings
                if(ModemVM.ModemEnabled || ModemVM.isSMS)
                {
                    
                    // A blank phone number becomes a single space and a blank commission number
                    // becomes "0". These are written back into ModemVM, so the UI shows them
                    // afterwards.
                    if(ModemVM.HostNumber == null || ModemVM.HostNumber == "")
                    {
                        ModemVM.HostNumber = " ";
                    }
                    if(ModemVM.AlarmNumber == null || ModemVM.AlarmNumber == "")
                    {
                        ModemVM.AlarmNumber = " ";
                    }
                    if(ModemVM.CommissionNumber == null || ModemVM.CommissionNumber == "")
                    {
                        ModemVM.CommissionNumber = "0";
                    }

                    BroadcastConfiguration b;
                    DateTime report_time;

                    // The report time follows the epochs. Survey mode adds 1:45 to epoch 1 and
                    // Enigma adds 1:00 to epoch 1; otherwise 1:15 is added to epoch 3. For
                    // example, epoch 1 at 06:00 puts epoch 3 at 08:00 and the report at 09:15.
                    if(SurveyMode)
                    {
                        report_time = Epoch1StartDate + new TimeSpan(1, 45, 0);
                    }else if(EnigmaMode)
                    {
                        report_time = Epoch1StartDate + new TimeSpan(1,0, 0);
                    }
                    else
                    {
                        report_time = Epoch3StartDate + new TimeSpan(1,15,0);
                    }
                    // The broadcast record is built only while no modem entry is selected (-1).
                    // The end of this block sets the ID to 1, so a later save skips this block and
                    // that configuration carries no BroadcastConfiguration.
                    if (ModemVM.SelectedModemID == -1) //default
                    {

                        // Frequency is stored in tenths in a short (86.5 → 865), and dst_date is
                        // set to one day before now.
                        b = new BroadcastConfiguration()
                        {
                            id = 1,
                            host_phone = ModemVM.HostNumber,
                            alarm_phone = ModemVM.AlarmNumber,
                            retry_attempts = ModemVM.ModemRetryCount,
                            retry_delay = ModemVM.ModemRetryDelay,
                            onleak_event = ModemVM.ModemOnLeakChecked,
                            on_diagnostic_failure_event = ModemVM.ModemOnDiagnosticChecked,
                            commission_delay = ModemVM.CommissionDelay,
                            first_transmission = ModemVM.FirstTransmission,
                            report_time = report_time,
                            http_checked = ModemVM.HTTPChecked,
                            commission_number = ModemVM.CommissionNumber,
                            frequency = (short)(ModemVM.Frequency * 10),
                            dst_adjust = 0,
                            dst_date = DateTime.Now.AddDays(-1)
                        };
                        if(ModemVM.ModemEveryChecked)
                        {
                            b.type = 80;//Default to Every Nth day
                        }
                        else
                        {
                            b.type = 77;//Default to Weekly 
                        }
                        
                        // ReportPeriod supplies both the transmission length and the broadcast
                        // day.
                        b.transmission_length = (int)ModemVM.ReportPeriod;
                        b.day_of_broadcast = (byte)ModemVM.ReportPeriod;
                        // SMS overrides the type, period and HTTP flag set above.
                        if(ModemVM.isSMS)
                        {
                            b.type = 80;//Every Nth day
                            b.transmission_length = 7;
                            b.day_of_broadcast = (byte)7;//placeholder
                            b.http_checked = false;
                            
                        }
                        b.domain = ModemVM.DomainName;
                        b.path = ModemVM.Path;
                        // int.Parse throws on an empty or non-numeric port. Nothing in this method
                        // catches that; Program shows it as a failed programming.
                        b.port = int.Parse(ModemVM.Port);
                        c.BroadcastConfiguration = b;
                        c.broadcast_id = b.id;
                        ModemVM.SelectedModemID = (int)b.id;
                    }
                    try
                    {
                        // Empties the new configuration's epoch list before the epochs are added
                        // below; the empty catch ignores any failure.
                        c.EpochConfigurations.Clear();
                    }catch{ }
                    
                }

                // Epoch 1 is always saved. Epochs 2 and 3 are saved only when enabled, with their
                // derived start times and thresholds.
                c.EpochConfigurations.Add
                    (new EpochConfiguration()
                    {
                        start_time = Epoch1StartDate,
                        Threshold = Epoch1Threshold
                    });
                
                if(Epoch2Enabled)
                {
                    c.EpochConfigurations.Add(
                    new EpochConfiguration()
                    {
                        start_time = Epoch2StartDate,
                        Threshold = Epoch2Threshold
                    });
                }
                if(Epoch3Enabled)
                {
                    c.EpochConfigurations.Add(
                    new EpochConfiguration()
                    {
                        start_time = Epoch3StartDate,
                        Threshold = Epoch3Threshold
                    });
                }
                //saving thresholds the easy way and would only work this way out of convenience.
                c.TH2 = TH2;
                c.TH3 = TH3;
                c.TH4 = TH4;
                return c;
            }
            return null;

        }
        /// <summary>
        /// Deletes configurations whose name is empty or null, then saves at once. A failed save is
        /// reported as a toast, while a failure in the query itself is ignored.
        /// </summary>
        private static void BadConfigs(MicroPhocusEntities dbContext)
        {
            try
            {
                foreach(Configuration c in dbContext.Configurations.Where(c => c.name.Equals("")||c.name == null).ToList())
                {
                    dbContext.Configurations.Remove(c);
                }
                try
                {
                    dbContext.SaveChanges();
                }
                catch (Exception)
                {
                    
                    Toast m = new Toast();
                    m.DisplayName = "Failed to update database, failed to remove config";
                    Mediator.PostMessage(MessageKeys.ShowToast, m);

                }
            }
            catch { }
        }
        /// <summary>
        /// Check if timespan crosses midnight or is less than a day
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="timePeriod"></param>
        /// <returns>bool</returns>
        public bool TimespanCrossesMidnight(DateTime startTime, TimeSpan timePeriod)
        {
            // Clear all config error messages
            DisplayCommsStatus = false;
            // Compares times of day only. 23:00 plus 2 h ends at 01:00, which is earlier, so the
            // result is true; a period of exactly 24 h ends at the same time and gives false.
            // Clearing DisplayCommsStatus above is a side effect of every epoch 1 change.
            var endTime = startTime.Add(timePeriod);
            return (startTime.TimeOfDay > endTime.TimeOfDay);
        }
        /// <summary>
        /// Reads the configuration from the device and loads it through SelectedConfig, which
        /// rebuilds all UI state. Returns true only after that load. A null result returns false
        /// without setting the error flag.
        /// </summary>
        public bool ReadFromCommsDevice()
        {
            try
            {

                DisplayReadBackError = false;
                Configuration c = Device.ReadDeviceConfig();
                if (c != null)
                {
                    SelectedConfig = c;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Only an exception shows the readback error; the flag is reset at the start of
                // every attempt.
                DisplayReadBackError = true;
                Log.Error("Read config", e);
            }
            return false;
        }

        /// <summary>
        /// The mediator delivers logger connection messages here; connecting allows programming
        /// again.
        /// </summary>
        [MediatorMessageSink(MessageKeys.LoggerConnected)]
        public void DeviceConnected(ConnectionArgs e)
        {
            canProgram = true;
        }
        [MediatorMessageSink(MessageKeys.LoggerDisconnected)]
        public void DeviceDisConnected(ConnectionArgs e)
        {
            // On disconnection, programming is disabled and any running readback is cancelled.
            canProgram = false;
            Device.CancelReadback();
        }
    }
}
