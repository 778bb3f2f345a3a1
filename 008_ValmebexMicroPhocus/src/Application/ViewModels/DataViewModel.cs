/*
 * Builds and drives a WPF grid with one row per logger and one column per day, and each filled
 * cell shows the best reading of that day as a CNVDisplay. The constructors pick the set of
 * loggers, either from the group the mediator reports or from the arguments. They then run
 * AddGroups, CopyFiles and InitialiseTable, which builds the commands and calls CreateTable.
 * CreateTable loads each logger's epochs into Data, adds the columns and asks AddCellData to fill
 * one page. All members share one database context, the m_SelectedLoggers set, and a
 * LocalLoggerCollection table that is built first and then published as LoggerCollection. Paging,
 * sorting by LCF, group filtering, HTML and CSV export, sound playback and navigation to the
 * chart, histogram and comment views all work on that shared state.
 */
using Valmebex.MicroPhocus.Application.HelpViewModels;
using Valmebex.MicroPhocus.Data.Services;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Valmebex.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Valmebex.MicroPhocus.Presentation;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    /// <summary>
    /// Paging uses CurrentRowIndex as the offset into the filtered rows and EntriesPerPage as the
    /// page size. Data keeps the epochs from the last build, so page changes only rebuild the rows
    /// and do not query the epochs again.
    /// </summary>
    public class DataViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Turned on and off around the constructors and around page size changes, together with
        /// IsBusy.
        /// </summary>
        BusySpinner busySpinner = new BusySpinner();
        /// <summary>
        /// Comes from the constructor and is passed to the chart and histogram view models on
        /// navigation. The parameterless constructor leaves it null.
        /// </summary>
        private readonly SynchronizationContext m_context;
        /// <summary>
        /// The loggers that may become rows. The group filter and the second constructor replace
        /// it, and CreateTable sorts it by serial before each build.
        /// </summary>
        private IEnumerable<LoggerViewModel> m_SelectedLoggers;
        /// <summary>
        /// One STableData per selected logger, filled by CreateTableData or OrderByLCF. AddCellData
        /// pages through it, so its order is the row order.
        /// </summary>
        private List<STableData> Data;
        private const string TAG = "DataView ViewModel";

        private DateTime m_StartDate;
        private DateTime m_EndDate;
        /// <summary>
        /// Backing field of LoggerCollection, which is the table the grid binds to.
        /// </summary>
        DataTable m_Loggers;
        public DataGridCellInfo m_SelectedCell;

        CommandViewModel m_ViewDataCommand;
        CommandViewModel m_ExportDataCommand;
        CommandViewModel m_ExportDataCSV;

        double m_VerticalOffset;
        double m_HorizontalOffset;
        /// <summary>
        /// Lets ExportCSV work in two steps: the first call sets it, and the second call exports
        /// and clears it.
        /// </summary>
        bool m_ExportSelected = false;
        /// <summary>
        /// A single context for the life of the view model. Every query and the comment inserts go
        /// through it, so entities it has already loaded can be stale, and some reads therefore use
        /// AsNoTracking.
        /// </summary>
        private readonly MicroPhocusEntities context = DbAdapter.GetNewAdapter();
        public bool Modified = true;

        public RelayCommand PreviousCellDataCommand { get; private set; }
        public RelayCommand NextCellDataCommand { get; private set; }

        /// <summary>
        /// Loads nothing; the tables, the commands and m_context all stay unset.
        /// </summary>
        public DataViewModel()
        {
        }
        /// <summary>
        /// Builds the view for whatever group is currently selected elsewhere, showing the three
        /// weeks up to that group's latest epoch.
        /// </summary>
        public DataViewModel(SynchronizationContext synContext, string selectedGroupName = "")
        {
            busySpinner.IsEnabled = true;
            this.IsBusy = true;
            LoggerCollection = new DataTable();
            LocalLoggerCollection = new DataTable();
            // "25" parses to 25, the same as the current page size, so the EntriesPerPage setter
            // sees no change and does not refresh a grid that has no Data yet.
            SelectedComboBoxItem = new ComboBoxItem { Content = "25" };
            List<LoggerViewModel> loggerList = new List<LoggerViewModel>();
            List<DateTime> startDates = new List<DateTime>();
            List<DateTime> endDates = new List<DateTime>();
            PreviousCellDataCommand = new RelayCommand((param) => PreviousCellData());
            NextCellDataCommand = new RelayCommand((param) => NextCellData());
            BatchDetail group = new BatchDetail();
            // An empty BatchDetail is posted for a receiver to fill in. Its batch_id is read right
            // after, so the group must be written before PostMessage returns. A batch_id of -1
            // means no group is selected.
            Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
            int groupID = (int)group.batch_id;

            // With a group, only that group's loggers are used; with -1, every logger in the
            // database is used.
            var query = groupID != -1
                ? context.BatchDetails.Where(g => g.batch_id == groupID).SelectMany(b => b.Loggers)
                : context.Loggers;
            foreach (Logger loggerEntity in query)
            {
                var model = new LoggerViewModel();
                model.Serial = loggerEntity.serial;
                loggerList.Add(model);
                // Collects each logger's earliest and latest epoch start time. Only the maximum of
                // endDates is used below, to anchor the date range.
                var epochs = context.Epoches.Where(e => e.logger_serial == loggerEntity.serial);
                if (epochs != null && epochs.Any())
                {
                    startDates.Add(epochs.Min(t => t.start_date_time));
                    endDates.Add(epochs.Max(t => t.start_date_time));
                }
            }

            // EndDate must be set first, because the StartDate setter compares against m_EndDate.
            // For example, if the latest epoch starts at 14:00 on day 30 of a month, EndDate
            // becomes 23:59:59 on day 30. StartDate becomes day 9 at midnight, because the setter
            // drops the time, so the grid has 22 day columns. Without any epochs the range ends
            // today.
            EndDate = endDates.Any() ? endDates.Max() : DateTime.Now;
            StartDate = EndDate.AddDays(-21);
            // By default only the CNV value is flagged for display in each cell.
            ViewNoteButton = PlaySoundButton = MovedButton = false;
            CNVButton = true;
            m_context = synContext;
            PageHelp = new LCFReportHelpViewModel();

            // Serials are ordered so that rows appear in ascending serial order.
            m_SelectedLoggers = loggerList.OrderBy(l => l.Serial).ToList();

            try
            {
                // AddGroups must run before SelectedGroup is looked up in GroupNames.
                // InitialiseTable builds the commands and the first page of the table.
                AddGroups();
                CopyFiles();
                InitialiseTable();
                if (groupID == -1)
                {
                    // The sSelectText entry stands for "no group" in the group list.
                    SelectedGroup = GroupNames.FirstOrDefault(n => n == Properties.Resources.sSelectText);
                }
                else
                {
                    try
                    {
                        // Selects the list entry that matches the group's description. If the
                        // group lookup throws, the "no group" entry is selected instead.
                        SelectedGroup = GroupNames.FirstOrDefault(n =>
                            n == context.BatchDetails.Where(g => g.batch_id == groupID).FirstOrDefault()?.description);
                    }
                    catch
                    {
                        SelectedGroup = GroupNames.FirstOrDefault(n => n == Properties.Resources.sSelectText);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, "Failed to create table.");
                Log.Error(TAG, e);
            }
            busySpinner.IsEnabled = false;
            this.IsBusy = false;
        }

        /// <summary>
        /// Rebuilds the view with the given dates, display flags and group, for example when the
        /// view is reopened with earlier settings.
        /// </summary>
        public DataViewModel(SynchronizationContext synContext, IEnumerable<LoggerViewModel> loggers, DateTime startDate, DateTime endDate, bool displayCNV, bool displayMoved, bool displaySound, bool displayNote, string selectedGroupName = "")
        {
            busySpinner.IsEnabled = true;
            this.IsBusy = true;
            LoggerCollection = new DataTable();
            LocalLoggerCollection = new DataTable();
            SelectedComboBoxItem = new ComboBoxItem { Content = "25" };
            // EndDate is set before StartDate so that the start is checked against the new end and
            // not the old one.
            EndDate = endDate;
            StartDate = startDate;
            m_context = synContext;
            PageHelp = new LCFReportHelpViewModel();

            // A real group name replaces the passed loggers with that group's members and tells
            // other views the group's id. If no group has that description, m_SelectedLoggers is
            // not set here.
            if (!string.IsNullOrEmpty(selectedGroupName) && selectedGroupName != Properties.Resources.sSelectText)
            {
                var group = context.BatchDetails.FirstOrDefault(g => g.description == selectedGroupName);
                if (group != null)
                {
                    var selectedLoggers = group.Loggers.Select(item => new LoggerViewModel { Serial = item.serial });
                    Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)group.batch_id);
                    m_SelectedLoggers = selectedLoggers.ToList();
                }
            }
            else
            {
                Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
                // With an empty name the passed loggers are kept. With the sSelectText name every
                // logger in the database is used, and -1 is broadcast as "no group".
                m_SelectedLoggers = string.IsNullOrEmpty(selectedGroupName) ? loggers : context.Loggers.Select(item => new LoggerViewModel { Serial = item.serial });
            }

            CNVButton = displayCNV;
            MovedButton = displayMoved;
            PlaySoundButton = displaySound;
            ViewNoteButton = displayNote;

            try
            {
                AddGroups();
                CopyFiles();
                InitialiseTable();
                // An empty name selects the "no group" entry; otherwise the entry equal to the
                // name is selected, or null if it is absent.
                SelectedGroup = string.IsNullOrEmpty(selectedGroupName)
                    ? GroupNames.FirstOrDefault(n => n == Properties.Resources.sSelectText)
                    : GroupNames.FirstOrDefault(n => n == selectedGroupName);
            }
            catch (Exception e)
            {
                Log.Error(TAG, "Failed to create table.");
                Log.Error(TAG, e);
            }
            IsBusy = false;
            busySpinner.IsEnabled = false;
        }

        /// <summary>
        /// Runs the whole table build on a thread-pool task. InitialiseTable creates the commands
        /// and the table and assigns them to bound properties from that thread.
        /// </summary>
        public async Task InitAsync()
        {
            await Task.Factory.StartNew(() => InitialiseTable());
        }

        /// <summary>
        /// Always stored as midnight. If the new start is after the end, it becomes seven days
        /// before the end instead; that branch keeps the end's 23:59:59 time. For example, with an
        /// end at 23:59:59 on day 10, a start of day 12 becomes 23:59:59 on day 3.
        /// </summary>
        public DateTime StartDate
        {
            get => m_StartDate;
            set
            {
                m_StartDate = value.Date;
                if (m_StartDate > m_EndDate) m_StartDate = m_EndDate.AddDays(-7);
                OnPropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// Stored as 23:59:59 of the given day, so the queries that use start_date_time &lt;=
        /// EndDate include epochs from any time on the last day.
        /// </summary>
        public DateTime EndDate
        {
            get => m_EndDate;
            set
            {
                m_EndDate = value.Date.Add(new TimeSpan(23, 59, 59));
                OnPropertyChanged(() => EndDate);
            }
        }

        /// <summary>
        /// The working table that builders fill. It is assigned to LoggerCollection only when it is
        /// complete.
        /// </summary>
        public DataTable LocalLoggerCollection { get; set; }

        public DataTable LoggerCollection
        {
            get => m_Loggers;
            set
            {
                m_Loggers = value;
                OnPropertyChanged(() => LoggerCollection);
            }
        }

        /// <summary>
        /// No change notification is raised. UpdateTableWithFilters and the HTML title read it when
        /// they run.
        /// </summary>
        public string SelectedGroup { get; set; }
        public List<string> GroupNames { get; set; }

        public string m_DataViewTitle = Properties.Resources.sLCFReport;
        public string DataViewTitle
        {
            get => m_DataViewTitle;
            set { m_DataViewTitle = value; OnPropertyChanged(() => DataViewTitle); }
        }

        /// <summary>
        /// Serial of the row being built or clicked. AddCellData sets it before CreateCNVDisplay
        /// copies it into each cell's commands.
        /// </summary>
        public string m_SerialString = "";

        /// <summary>
        /// Setting this from the grid records which cell the user chose. The first column (index 0)
        /// is ignored, the second column (index 1) records the row's serial, and any other column
        /// is treated as a day column.
        /// </summary>
        public DataGridCellInfo SelectedCell
        {
            get => m_SelectedCell;
            set
            {
                m_SelectedCell = value;
                // Covers an unset selection and a click in the first column.
                if (m_SelectedCell.Column == null || m_SelectedCell.Column.DisplayIndex == 0) return; 

                var index = m_SelectedCell.Column.DisplayIndex;
                DataRowView row;

                
                if (index != 1)
                {
                    row = (DataRowView)m_SelectedCell.Item;
                    if (row.Row.ItemArray[index] != null && row.Row.ItemArray[index].ToString() != "")
                    {
                        DateTime eDate;
                        // A day column's Caption is "dd MM yyyy", as written by AddColumns, so
                        // parsing it gives back the column's date.
                        if (DateTime.TryParseExact(LoggerCollection.Columns[index].Caption, "dd MM yyyy",
                            CultureInfo.CurrentCulture, DateTimeStyles.None, out eDate))
                        {
                            m_SerialString = row.Row.ItemArray[0].ToString();
                            // The first column's text is read as a hexadecimal serial. For
                            // example, "1A2B" becomes 6699, the key stored in logger_serial.
                            int convertedSerial = Convert.ToInt32(m_SerialString, 16);

                            // Loads every epoch of that logger that starts on the clicked calendar
                            // day.
                            var epoches = context.Epoches
                                .Where(e => e.logger_serial == convertedSerial
                                            && e.start_date_time.Year == eDate.Year
                                            && e.start_date_time.Month == eDate.Month
                                            && e.start_date_time.Day == eDate.Day)
                                .ToList();

                            if (epoches != null && epoches.Count > 0)
                            {
                                var epoch = epoches.FirstOrDefault(item => item.Histograms?.Any(h => h.ListOfBins?.Any(l => l > 0) == true) == true);
                            }
                        }
                    }
                }
                else
                {
                    row = (DataRowView)m_SelectedCell.Item;
                    m_SerialString = row.Row.ItemArray[0].ToString();
                }
            }
        }

        public CommandViewModel ViewDataCommand
        {
            get => m_ViewDataCommand;
            set
            {
                m_ViewDataCommand = value;
                OnPropertyChanged(() => ViewDataCommand);
            }
        }
        public CommandViewModel ExportDataCommand
        {
            get => m_ExportDataCommand;
            set
            {
                m_ExportDataCommand = value;
                OnPropertyChanged(() => ExportDataCommand);
            }
        }
        public CommandViewModel ExportDataCSV
        {
            get => m_ExportDataCSV;
            set
            {
                m_ExportDataCSV = value;
                OnPropertyChanged(() => ExportDataCSV);
            }
        }

        /// <summary>
        /// These return the inner ICommand of the CommandViewModels, so they are null until
        /// InitialiseTable has created them.
        /// </summary>
        public ICommand UpdateCommand => ViewDataCommand.Command;
        public ICommand ExportHTML => ExportDataCommand.Command;
        public ICommand ExportCSVCommand => ExportDataCSV.Command;

        public double VerticalOffset
        {
            get => m_VerticalOffset;
            set
            {
                m_VerticalOffset = value;
                OnPropertyChanged(() => VerticalOffset);
            }
        }
        public double HorizontalOffset
        {
            get => m_HorizontalOffset;
            set
            {
                m_HorizontalOffset = value;
                OnPropertyChanged(() => HorizontalOffset);
            }
        }

        public bool ExportSelected
        {
            get => m_ExportSelected;
            set
            {
                m_ExportSelected = value;
                OnPropertyChanged(() => ExportSelected);
            }
        }

        bool m_SerialChecked = false;
        public bool SerialChecked
        {
            get => m_SerialChecked;
            set
            {
                m_SerialChecked = value;
                OnPropertyChanged(() => SerialChecked);
            }
        }

        bool m_GPSChecked = false;
        public bool GPSChecked
        {
            get => m_GPSChecked;
            set
            {
                m_GPSChecked = value;
                OnPropertyChanged(() => GPSChecked);
            }
        }

        bool m_AddressChecked = false;
        public bool AddressChecked
        {
            get => m_AddressChecked;
            set
            {
                m_AddressChecked = value;
                OnPropertyChanged(() => AddressChecked);
            }
        }

        bool m_NoteChecked = false;
        public bool NoteChecked
        {
            get => m_NoteChecked;
            set
            {
                m_NoteChecked = value;
                OnPropertyChanged(() => NoteChecked);
            }
        }

        bool m_IsPlaying = false;
        /// <summary>
        /// Static, so all instances share one timer. It clears IsPlaying ten seconds after playback
        /// starts.
        /// </summary>
        private static System.Timers.Timer SoundTimer = new System.Timers.Timer();

        /// <summary>
        /// True while a sound is considered playing. StopSound and the timer both set it back to
        /// false.
        /// </summary>
        public bool IsPlaying
        {
            get => m_IsPlaying;
            set
            {
                m_IsPlaying = value;
                OnPropertyChanged(() => IsPlaying);
            }
        }
        RelayCommand m_StopCommand;

        public RelayCommand StopCommand
        {
            get => m_StopCommand;
            set
            {
                m_StopCommand = value;
                OnPropertyChanged(() => StopCommand);
            }
        }

        /// <summary>
        /// Each of these four button flags is copied into a CNVDisplay's Display array when the
        /// cell is built. Changing a flag therefore affects only cells built afterwards.
        /// </summary>
        bool m_CNVButton = false;
        public bool CNVButton
        {
            get => m_CNVButton;
            set
            {
                m_CNVButton = value;
                OnPropertyChanged(() => CNVButton);
            }
        }

        bool m_MovedButton = false;
        public bool MovedButton
        {
            get => m_MovedButton;
            set
            {
                m_MovedButton = value;
                OnPropertyChanged(() => MovedButton);
            }
        }

        bool m_SoundButton = false;
        public bool PlaySoundButton
        {
            get => m_SoundButton;
            set
            {
                m_SoundButton = value;
                OnPropertyChanged(() => PlaySoundButton);
            }
        }

        bool m_NoteButton = false;
        public bool ViewNoteButton
        {
            get => m_NoteButton;
            set
            {
                m_NoteButton = value;
                OnPropertyChanged(() => ViewNoteButton);
            }
        }

        /// <summary>
        /// Chooses whether loggers with no epochs in the range get rows. The row offset goes back
        /// to 0 because the row count changes. The grid itself is rebuilt only by a later update.
        /// </summary>
        bool m_EmptyButton = false;
        public bool ViewEmptyButton
        {
            get => m_EmptyButton;
            set
            {
                m_EmptyButton = value;
                CurrentRowIndex = 0;
                OnPropertyChanged(() => ViewEmptyButton);
            }
        }

        /// <summary>
        /// Static, so StopSound stops whichever player any instance started last.
        /// </summary>
        private static SoundPlayer player;

        /// <summary>
        /// Shows a loading toast, recreates the three command wrappers and the stop command, clears
        /// the CSV column options, and then builds the table. Each call replaces the commands, and
        /// the setters raise change notifications for them.
        /// </summary>
        private void InitialiseTable()
        {
            Toast t = new Toast();
            t.DisplayName = Properties.Resources.sTableLoading;

            Mediator.PostMessage(MessageKeys.ShowToast, t);

            ViewDataCommand = new CommandViewModel
            {
                DisplayName = Properties.Resources.sUpdate,
                Description = Properties.Resources.sUpdateTip, 
                Command = new RelayCommand(p => {
                    // The update command shows its own busy spinner for the length of the rebuild.
                    var spinner = new BusySpinner();
                    spinner.IsEnabled = true;
                    // Runs the update on the UI thread, which the grid and the selection
                    // handlers share the context and the table with.
                    UpdateTableWithFilters();
                    spinner.IsEnabled = false;
                })
            };
            ExportDataCommand = new CommandViewModel
            {
                DisplayName = Properties.Resources.sHTML,
                Description = Properties.Resources.sHTMLTip, 
                Command = new RelayCommand(p => ExportToHTML())
            };
            ExportDataCSV = new CommandViewModel
            {
                DisplayName = Properties.Resources.sCSV,
                Description = Properties.Resources.sCSVTip, 
                Command = new RelayCommand(p => ExportCSV())
            };

            // Every CSV column option starts unchecked after a build.
            SerialChecked = GPSChecked = AddressChecked = NoteChecked = false;

            StopCommand = new RelayCommand(p => StopSound());

            CreateTable();
        } 

        /// <summary>
        /// Builds the table from scratch for the current loggers and date range. The first column
        /// holds serial cells and the second holds addresses, and after them comes one column per
        /// day from StartDate to EndDate, present even when no logger has data that day. Only the
        /// current page of rows is filled.
        /// </summary>
        private void CreateTable()
        {
            LocalLoggerCollection = new DataTable();
            m_SelectedLoggers = m_SelectedLoggers.OrderBy(l => l.Serial).ToList();
            int rowIndex = 0; 
  
            // Add serial column 
            LocalLoggerCollection.Columns.Add(Properties.Resources.sSerial, typeof(DataTableSerialCellModel));
            LocalLoggerCollection.Columns.Add(Properties.Resources.sAddress, typeof(AddressDisplay));

            // Add date columns 
            Data = CreateTableData();
            // Day columns are added in date order so that the grid shows them chronologically.
            List<DateTime> columns = ExtractColumnList();
            foreach (DateTime col in columns.OrderBy(e => e.Date))
            {
                AddColumns(col);
            }

            // Populate table 
            AddCellData(rowIndex, Data);
            // Assigning the finished table raises the change that makes the grid rebind.
            LoggerCollection = LocalLoggerCollection;
        }

        /// <summary>
        /// Runs one query per selected logger for the epochs inside the date range. A logger with
        /// none still gets an entry with an empty EList.
        /// </summary>
        private List<STableData> CreateTableData()
        {
            List<STableData> tableData = new List<STableData>();

            foreach (LoggerViewModel i in m_SelectedLoggers)
            {
                var data = new STableData();
                data.serial = i.Serial;
                data.DisplayName = i.DisplayName;
                data.EList = context.Epoches.Where(e => e.logger_serial == i.Serial
                                                                    && e.start_date_time >= StartDate
                                                                    && e.start_date_time <= EndDate).ToList();
                tableData.Add(data);
            }

            return tableData;
        }

        /// <summary>
        /// Lists one DateTime per calendar day, starting at StartDate and stepping a day until it
        /// passes EndDate. Because EndDate is 23:59:59, a range from day 1 to day 3 gives three
        /// dates, one each for days 1, 2 and 3.
        /// </summary>
        private List<DateTime> ExtractColumnList()
        {
            List<DateTime> columns = new List<DateTime>();

            for (DateTime date = StartDate; date <= EndDate; date = date.AddDays(1.0))
            {
                columns.Add(date);
            }
            
            return columns;
        } 

        /// <summary>
        /// Keeps one reading per logger per day, preferring the lowest LCF and, when LCFs are
        /// equal, the lowest CNV. For example, a cell holding LCF 3 with CNV 40 is replaced by LCF
        /// 2 with CNV 50. That cell is then replaced by LCF 2 with CNV 45, but not by LCF 2 with
        /// CNV 60.
        /// </summary>
        private void AddValue(DateTime dt, CNVDisplay val, int rowIndex)
        {
            string header = GetFormattedColumnName(dt);
            // The column is found by its formatted header, so a column for the epoch's day must
            // already exist.
            DataColumn column = LocalLoggerCollection.Columns[header];
            CNVDisplay cellValue = LocalLoggerCollection.Rows[rowIndex].Field<CNVDisplay>(column);
            if (cellValue == null || cellValue.ToString() == "" || cellValue.LCF > val.LCF || (cellValue.LCF == val.LCF && cellValue.CNV > val.CNV))
            {
                LocalLoggerCollection.Rows[rowIndex].SetField(column, val);
            }
        }

        /// <summary>
        /// Adds a column for the given day unless one with the same header exists. The Name is the
        /// multi-line header shown in the grid, and the Caption keeps the "dd MM yyyy" form that is
        /// parsed back later.
        /// </summary>
        public void AddColumns(DateTime item)
        {
            string header = GetFormattedColumnName(item);
            DataColumn tmpColumn;

            try 
            {
                // The name indexer of a DataColumnCollection returns null for a missing name. The
                // catch also maps any exception to "no column".
                tmpColumn = LocalLoggerCollection.Columns[header];
            }
            catch
            {
                tmpColumn = null;
            }

            if (tmpColumn == null) 
            {
                var column = new DataColumn(header)
                {
                    Caption = item.ToString("dd MM yyyy"),
                    DefaultValue = null,
                    DataType = typeof(CNVDisplay)
                };
                LocalLoggerCollection.Columns.Add(column);
            }
        }

        /// <summary>
        /// Builds a four-line header: the culture's abbreviated weekday with its first letter
        /// capitalised and dots removed, then the two-digit day, the capitalised month abbreviation
        /// and the year. In an English culture a Tuesday gives a first line of "Tue". An
        /// abbreviation such as "mar." loses its dot.
        /// </summary>
        private string GetFormattedColumnName(DateTime dt)
        {
            string[] rawDate = dt.ToString("dd MMM yyyy").Split(' ');
            string[] dayNames = DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames;
            rawDate[1] = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(rawDate[1]);

            return $"{CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dayNames[(int)dt.DayOfWeek]).Replace('.', ' ').Trim()}\n{rawDate[0]}\n{rawDate[1]}\n{rawDate[2]}";
        }
        /// <summary>
        /// Fills the serial cell of a row. The battery state comes from the logger's latest epoch
        /// overall, while "has data" means at least one epoch inside the current date range. A
        /// battery at 10 percent or below adds the low-battery text to the tooltip.
        /// </summary>
        public void AddSerial(string serial, int rowIndex)
        {
            var column = LocalLoggerCollection.Columns[Properties.Resources.sSerial];
            var lastEpoch = GetLastEpoch(serial);
            bool lowBattery = lastEpoch != null && lastEpoch.battery_percent_remaining <= 10;
            var hasData = GetLoggerEpochs(serial);
            string low = lowBattery ? " - " + Properties.Resources.sLowBattery : "";

            // The chart command reads StartDate and EndDate when it is clicked, so it uses the
            // range in effect at that moment and not the range used when the row was built.
            var model = new DataTableSerialCellModel
            {
                DisplayName = serial,
                Description = hasData != null && hasData.Any() ? Properties.Resources.sViewChart + " - " + serial + low : "No Data - " + serial + low,
                Command = new RelayCommand(p =>
                {
                    // The chart opens for this row's serial.
                    Nav.Service.NavigateTo(new CNVChartViewModel(m_context, serial, StartDate, EndDate), true);
                }),
                LowBattery = lowBattery
            };

            LocalLoggerCollection.Rows[rowIndex].SetField(column, model);
        }

        /// <summary>
        /// Finds the logger by its hexadecimal serial and returns its epoch with the latest start
        /// time. A missing logger, a logger without epochs, or a serial that is not hexadecimal all
        /// give null.
        /// </summary>
        private Epoch GetLastEpoch(string serial)
        {
            try
            {
                var serialEpoches = context.Loggers.Find(Convert.ToInt32(serial, 16)).Epoches.OrderBy(t => t.start_date_time).ToList();
                return serialEpoches.Last();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the logger's epochs inside the current date range, or null if the logger cannot
        /// be found or the serial does not parse.
        /// </summary>
        private List<Epoch> GetLoggerEpochs(string serial)
        {
            try
            {
                var serialEpoches = context.Loggers.Find(Convert.ToInt32(serial, 16)).Epoches.Where(e => e.start_date_time >= StartDate && e.start_date_time <= EndDate).ToList();

                return serialEpoches;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the address cell of a row with the logger's address, using an empty string when
        /// the address is null. If no logger has that serial, the cell stays empty.
        /// </summary>
        private void AddAddress(string item, int rowIndex)
        {
            var column = LocalLoggerCollection.Columns[Properties.Resources.sAddress];
            int serial = Convert.ToInt32(item, 16);
            // Read untracked, so an address saved through another adapter is seen.
            var ep = context.Loggers.AsNoTracking().FirstOrDefault(l => l.serial == serial);

            if (ep != null)
            {
                var model = new AddressDisplay
                {
                    Serial = serial,
                    Address = ep.address ?? string.Empty
                };

                LocalLoggerCollection.Rows[rowIndex].SetField(column, model);
            }
        }

        /// <summary>
        /// Rebuilds the table with rows sorted by the clicked day's results. Loggers whose lowest
        /// LCF that day is highest come first, and ties are ordered by CNV, highest first. Clicks
        /// on the serial and address headers are ignored. Unlike CreateTable, this adds columns
        /// only for days on which some logger has an epoch.
        /// </summary>
        public void OrderByLCF(DataGridTextColumn column)
        {
            if(column.Header.ToString() != Properties.Resources.sSerial && column.Header.ToString() != Properties.Resources.sAddress)
            {
                LocalLoggerCollection = new DataTable();
                // The date is read from the caption of the table column at the grid column's
                // display index, so that index must match the column's position in the table.
                DateTime LCFColumnDate = DateTime.ParseExact(LoggerCollection.Columns[column.DisplayIndex].Caption, "dd MM yyyy", CultureInfo.CurrentCulture);
                LoggerCollection = new DataTable();
                LocalLoggerCollection = new DataTable();
                int rowIndex = 0;
                LocalLoggerCollection.Columns.Add(Properties.Resources.sSerial, typeof(CommandViewModel));
                LocalLoggerCollection.Columns.Add(Properties.Resources.sAddress, typeof(AddressDisplay));

                Data = new List<STableData>();

                foreach (LoggerViewModel i in m_SelectedLoggers)
                {
                    var data = new STableData();
                    data.serial = i.Serial;
                    data.DisplayName = i.DisplayName;
                    
                    try
                    {
                        // Loads all of the logger's epochs and then keeps only those inside the
                        // date range, both in memory. Any failure leaves EList null for that
                        // logger.
                        data.EList = context.Epoches.Where(e => e.logger_serial == i.Serial).ToList();
                        data.EList = data.EList.Where(e => e.start_date_time >= StartDate && e.start_date_time <= EndDate).ToList();
                        data.FirstDate = LCFColumnDate;

                        try
                        {
                            // Takes the lowest LCF among the logger's epochs on the clicked day.
                            // If it has none that day, the conversion throws and the value falls
                            // back to 0, which sorts the logger after every logger that has data.
                            data.MinLCFSort = (int)data.EList.Where(e => e.start_date_time.ToString("dd MMM yyyy") == LCFColumnDate.ToString("dd MMM yyyy")).Min(e => e.lcf);
                        }
                        catch
                        {
                            data.MinLCFSort = 0;
                        }

                        try
                        {
                            // Takes the CNV of the first epoch with the smallest LCF below 5. For
                            // example, epochs (LCF 3, CNV 40), (LCF 2, CNV 55) and (LCF 2, CNV 30)
                            // give CNV 55. A day whose epochs all have LCF 5 or more leaves 0.
                            int min = 5;
                            int tmp = 0;
                            foreach (var item in data.EList.Where(e => e.start_date_time.ToString("dd MMM yyyy") == LCFColumnDate.ToString("dd MMM yyyy")))
                            {
                                if (item.lcf < min)
                                {
                                    min = (int)item.lcf;
                                    tmp = (int)item.cnv;
                                }
                            }
                            data.CNVDisplayed = tmp;
                        }
                        catch
                        {
                            data.MinLCFSort = 0;
                            data.CNVDisplayed = 0;
                        }

                    }
                    catch
                    {
                        data.EList = null;
                    }

                    Data.Add(data);
                }

                // Add column names
                List<DateTime> allEpoches = new List<DateTime>();
                bool found = false;
                foreach (var item in Data)
                {
                    if (item.EList != null && item.EList.Count() > 0)
                    {
                        foreach (Epoch ep in item.EList)
                        {
                            foreach (DateTime dte in allEpoches)
                            {
                                if (dte.ToShortDateString() == ep.start_date_time.ToShortDateString())
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                allEpoches.Add(ep.start_date_time);
                            }
                            found = false;
                        }
                    }
                }

                allEpoches = allEpoches.OrderBy(e => e.Date).ToList<DateTime>();
                foreach (DateTime item in allEpoches)
                {
                    AddColumns(item);
                }

                // For example, loggers whose lowest LCF on the day is 4, 2 and 0 (no data) are
                // ordered 4, 2, 0. Two loggers at 4 are then ordered by CNVDisplayed, highest
                // first.
                Data = Data.OrderByDescending(e => e.MinLCFSort).ThenByDescending(e => e.CNVDisplayed).ToList();

                // Populate table 
                AddCellData(rowIndex, Data);
                LoggerCollection = LocalLoggerCollection;
            }
        }

        /// <summary>
        /// Returns one timestamp per distinct calendar day found in the epochs of all given
        /// loggers, in ascending date order. Days are compared by their short date string, and the
        /// first epoch seen for each day supplies the value.
        /// </summary>
        private List<DateTime> GetColumnList(List<STableData> data)
        {
            List<DateTime> epoches = new List<DateTime>();
            bool found = false;
            foreach (var item in data)
            {
                if (item.EList != null && item.EList.Count() > 0)
                {
                    foreach (Epoch ep in item.EList)
                    {
                        foreach (DateTime dte in epoches)
                        {
                            if (dte.ToShortDateString() == ep.start_date_time.ToShortDateString())
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            epoches.Add(ep.start_date_time);
                        }

                        found = false;
                    }
                }
            }
            return epoches.OrderBy(e => e.Date).ToList<DateTime>();
        }
        /// <summary>
        /// Backing value for the page size. It starts at 25, matching the combo box item that the
        /// constructors set.
        /// </summary>
        private int _entriesPerPage = 25;

        /// <summary>
        /// A change updates the combo box, raises the change for the page count and the page list,
        /// and refills the page that starts at the current row offset. Setting SelectedComboBoxItem
        /// calls back into this setter with the same value, and the equality check stops it there.
        /// </summary>
        public int EntriesPerPage
        {
            get => _entriesPerPage;
            set
            {
                busySpinner.IsEnabled = true;
                this.IsBusy = true;
                if (_entriesPerPage != value)
                {
                    _entriesPerPage = value;
                    OnPropertyChanged("EntriesPerPage");
                    SelectedComboBoxItem = new ComboBoxItem { Content = value };
                    OnPropertyChanged("TotalPages");
                    OnPropertyChanged("PageNumbers");
                    RefreshDataGrid();
                }
                busySpinner.IsEnabled = false;
                this.IsBusy = false;
            }
        }

        private int _currentRowIndex;
        /// <summary>
        /// Zero-based position, in the filtered row list, of the first row shown. The paging
        /// methods move it by whole pages.
        /// </summary>
        public int CurrentRowIndex { 
            get => _currentRowIndex;
            set
            {
                if (_currentRowIndex != value)
                {
                    _currentRowIndex = value;
                    OnPropertyChanged("CurrentRowIndex");
                }
            }
        }

        ComboBoxItem _selectedComboBoxItem;
        /// <summary>
        /// A new item whose content parses as a whole number becomes the page size. Items whose
        /// content does not parse only change the selection.
        /// </summary>
        public ComboBoxItem SelectedComboBoxItem
        {
            get => _selectedComboBoxItem;
            set
            {
                if (_selectedComboBoxItem != value)
                {
                    _selectedComboBoxItem = value;
                    OnPropertyChanged("SelectedComboBoxItem");

                    if (value != null)
                    {
                        if (int.TryParse(value.Content?.ToString(), out int result))                        
                            EntriesPerPage = result;                        
                    }
                }
            }
        }
  
        /// <summary>
        /// The number of pages needed for DataViewable rows. For example, 53 rows at 25 per page
        /// give Ceiling(2.12) = 3, and 0 rows give 0 pages.
        /// </summary>
        public int TotalPages => (int)Math.Ceiling(((double)DataViewable / EntriesPerPage));

        /// <summary>
        /// Page buttons numbered from 1 to TotalPages. The list is empty when there are no rows.
        /// </summary>
        public List<int> PageNumbers => Enumerable.Range(1, TotalPages).ToList();

        /// <summary>
        /// Removes all rows but keeps the columns, then adds one row for each logger on the current
        /// page. Loggers without epochs are skipped unless ViewEmptyButton is on. rowIndex is the
        /// table row of the first logger, which callers pass as 0 because the table has just been
        /// cleared.
        /// </summary>
        private void AddCellData(int rowIndex, List<STableData> data)
        {
            LocalLoggerCollection.Clear();   
            int tmp = 0;
            int currIndex = CurrentRowIndex;            
            // For example, with 40 loggers of which 12 have no epochs and the empty button off, 28
            // rows take part in paging.
            List<STableData> displayData = m_EmptyButton == true ? data : data.Where(item => item.EList.Count > 0).ToList();
            DataViewable = displayData.Count();
            OnPropertyChanged("TotalPages");
            OnPropertyChanged("PageNumbers");

            foreach (STableData item in displayData.Skip(currIndex).Take(EntriesPerPage))
            {
                // Read untracked, so a comment saved elsewhere shows its new text.
                var commentList = context.Comments.AsNoTracking().Where(n => n.logger_serial == item.serial).ToList();
                // m_SerialString holds the serial of the row being built. The histogram and note
                // commands take it when they are built.
                m_SerialString = item.DisplayName;

                // The empty row must exist before AddSerial, AddAddress and AddValue set its
                // fields by index.
                LocalLoggerCollection.Rows.Add();
                AddSerial(item.DisplayName, rowIndex);
                AddAddress(item.DisplayName, rowIndex);

                if (item.EList != null && item.EList.Count > 0)
                {
                    // Counts the epochs already handled for this logger, so the first epoch of
                    // each logger is never marked as moved.
                    int prev = 0;
                    foreach (Epoch i in item.EList.OrderBy(e => e.start_date_time))
                    {
                        bool hasMoved = prev != 0 && HasMoved(i, item.EList, prev);
                        CNVDisplay dataViewObj = CreateCNVDisplay(i, commentList, hasMoved);

                        // Several epochs on the same day meet in one cell, and AddValue keeps the
                        // one with the lowest LCF.
                        AddValue(i.start_date_time, dataViewObj, rowIndex);
                        prev++;
                    }
                }

                rowIndex++;
                tmp++;
            }
        }

        /// <summary>
        /// Goes back one page only if a whole page fits before the current offset. For example, at
        /// offset 50 with 25 per page it moves to 25, while at offset 10 it stays put.
        /// </summary>
        private void PreviousCellData()
        {
            if (CurrentRowIndex - EntriesPerPage >= 0)
            {
                CurrentRowIndex -= EntriesPerPage;
                RefreshDataGrid();
            }
        }

        /// <summary>
        /// Goes forward only while the next page would start inside the row count. With 50 rows and
        /// 25 per page, offset 25 is the last page.
        /// </summary>
        private void NextCellData()
        {
            if (CurrentRowIndex + EntriesPerPage < DataViewable)
            {
                CurrentRowIndex += EntriesPerPage;
                RefreshDataGrid();
            }
        }

        /// <summary>
        /// The page number is one-based. Offset 25 with 25 per page gives Ceiling(26 / 25) = 2. The
        /// rows are rebuilt from the Data already loaded.
        /// </summary>
        private void RefreshDataGrid()
        {
            CurrentPageNumber = (int)Math.Ceiling((double)(CurrentRowIndex + 1) / EntriesPerPage);
            AddCellData(0, Data);
        }

        private int _currentPageNumber;
        public int CurrentPageNumber
        {
            get => _currentPageNumber;
            set
            {
                if (_currentPageNumber != value)
                {
                    _currentPageNumber = value;
                    OnPropertyChanged("CurrentPageNumber");
                }
            }
        }

        /// <summary>
        /// Created on first use, so every read returns the same command.
        /// </summary>
        private RelayCommand _goToPageCommand;
        public RelayCommand GoToPageCommand
        {
            get
            {
                if (_goToPageCommand == null)
                    _goToPageCommand = new RelayCommand(GoToPage);
                return _goToPageCommand;
            }
        }

        /// <summary>
        /// Expects the page number as a boxed int. For example, page 3 at 25 per page starts at
        /// offset (3 − 1) × 25 = 50.
        /// </summary>
        private void GoToPage(object pageNumber)
        {
            int index = (((int)pageNumber - 1) * EntriesPerPage);
            CurrentRowIndex = (index);
            CurrentPageNumber = ((int)pageNumber);
            RefreshDataGrid();
        }

        /// <summary>
        /// Reports a move when the logger has an epoch on the previous calendar day whose latitude
        /// or longitude differs from this epoch's. With no epoch on the previous day, or when index
        /// is 0, it reports no move. Coordinates are compared for exact equality.
        /// </summary>
        private bool HasMoved(Epoch ep, List<Epoch> eList, int index)
        {
            if (index != 0)
            {
                var previousDay = ep.start_date_time.AddDays(-1);
                Epoch prevDayEp = eList.FirstOrDefault(e => e.start_date_time.Date == previousDay.Date);

                if (prevDayEp != null)
                {
                    if (prevDayEp.latitude == ep.latitude && prevDayEp.longitude == ep.longitude)
                        return false;
                    else
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The serial is copied from m_SerialString into a local so that this cell's histogram and
        /// note commands keep this row's serial after AddCellData moves on to the next row. The
        /// histogram button shows the CNV value as its text.
        /// </summary>
        private CNVDisplay CreateCNVDisplay(Epoch ep, List<Comment> notes, bool hasMoved)
        {
            string serial = m_SerialString;
            var result = new CNVDisplay
            {
                CNV = ep.cnv.Value,
                LCF = ep.lcf.Value,
                HistogramButton = new CommandViewModel
                {
                    DisplayName = ep.cnv.ToString(),
                    Command = new RelayCommand(p => OpenHistogram(serial, ep.start_date_time)),
                    Description = Properties.Resources.sHistogramdescription
                },
                NoteButton = new CommandViewModel()
                {
                    DisplayName = "N",
                    Command = new RelayCommand(p => OpenComments(serial, ep.start_date_time)),
                    Description = Properties.Resources.sNoteDecsription
                },
                HasMoved = hasMoved,
                HasSound = false
            };

            // Cells of low-temperature epochs get a warning tooltip in place of the histogram
            // description.
            if (ep.ReportCodeEnum == Epoch.ReportCode.LOG_EPOCH_RESULT_LOW_TEMP)
            {
                result.HistogramButton.Description = Properties.Resources.sLowTemperatureWarning;
            }

            // A sound button is added only if the epoch names a sound file that exists at the
            // moment the cell is built.
            if (HasSoundFile(ep, out var soundFile))
            {
                result.SoundButton = new CommandViewModel
                {
                    DisplayName = "S",
                    Command = new RelayCommand(p => PlaySoundFile(soundFile))
                };

                result.HasSound = true;

            }

            // Link notes
            var note = notes.FirstOrDefault(n => n.timestamp.Date == ep.start_date_time.Date);
            result.CommentText = note?.comment_text ?? Properties.Resources.sComments;
            // The order of the Display array is CNV, moved, sound, note.
            result.Display[0] = CNVButton;
            result.Display[1] = MovedButton;
            result.Display[2] = PlaySoundButton;
            result.Display[3] = ViewNoteButton;

            return result;
        }

        /// <summary>
        /// soundFile is always set to the epoch's sound_file, even when the method returns false.
        /// </summary>
        private bool HasSoundFile(Epoch ep, out string soundFile)
        {
            soundFile = ep.sound_file;

            return !string.IsNullOrEmpty(soundFile) && File.Exists(soundFile);
        }

        /// <summary>
        /// Static and replaced by each OpenComments call. The posted message carries the view model
        /// that was created last.
        /// </summary>
        static CommentViewModel CommentVM;
        
        /// <summary>
        /// Rebuilds the group list: the "no group" entry first, then every group description in
        /// alphabetical order. Duplicate descriptions are kept.
        /// </summary>
        public void AddGroups()
        {
            GroupNames = new List<string>();
            GroupNames.Add(Properties.Resources.sSelectText);
            foreach (BatchDetail g in context.BatchDetails.OrderBy(l => l.description))
            {
                GroupNames.Add(g.description);
            }
        }

        /// <summary>
        /// Number of rows that take part in paging. It is set in AddCellData and used by TotalPages
        /// and NextCellData.
        /// </summary>
        public int DataViewable;

        public void ExportToHTML()
        {
            SetupHTMLFile();
        }

        /// <summary>
        /// Builds the HTML report from the database rather than from the grid. It includes every
        /// selected logger, even loggers without data, and every day of the range, even days
        /// without data. The paging and the empty-row setting do not apply. The selected loggers
        /// are kept in database serial order.
        /// </summary>
        private void SetupHTMLFile()
        {
            List<string> dateStrList = new List<string>();
            List<string> serials = new List<string>();
            List<Logger> selectedLoggers = new List<Logger>();
            List<string>[] rows;
            List<int>[] highlightVals;
            List<string> addresses = new List<string>();

            for (DateTime date = StartDate; date <= EndDate; date = date.AddDays(1.0))
            {
                // Short date strings serve as column labels and as the key for matching epochs to
                // days, so they follow the current culture.
                dateStrList.Add(date.ToShortDateString());
            }

            foreach (Logger logger in context.Loggers.OrderBy(l => l.serial).ToList())
            {
                foreach (var select in m_SelectedLoggers)
                {
                    if (logger.serial == select.Serial)
                    {
                        selectedLoggers.Add(logger);
                        break;
                    }
                }
            }

            rows = new List<string>[selectedLoggers.Count()];
            highlightVals = new List<int>[selectedLoggers.Count()];

            int j = 0;
            foreach (Logger logger in selectedLoggers)
            {
                serials.Add(logger.SerialTitle);
                if (logger.address != null)
                {
                    addresses.Add(logger.address);
                } else { addresses.Add(" "); }
                rows[j] = new List<string>();
                highlightVals[j] = new List<int>();
                foreach (var date in dateStrList)
                {
                    if (logger.Epoches.Any(l => l.start_date_time.ToShortDateString() == date))
                    {
                        // Chooses the day's shown CNV from the epochs with the lowest LCF. For
                        // example, epochs (LCF 3, CNV 40) then (LCF 3, CNV 20): the first sets LCF
                        // 3 and CNV 40, and the second, with an equal LCF and a lower CNV, sets
                        // CNV 20. The cell shows "20" with class LCF3.
                        int lcfVal = 5;
                        int cnvVal = 0; 
                        foreach (var item in logger.Epoches.Where(l => l.start_date_time.ToShortDateString() == date).ToList())
                        {
                            if (item.lcf < lcfVal)
                            {
                                lcfVal = (int)item.lcf;
                                if (item.cnv > cnvVal)
                                {
                                    cnvVal = (int)item.cnv;
                                }
                            }

                            if (item.lcf == lcfVal)
                            {
                                if (item.cnv < cnvVal)
                                {
                                    cnvVal = (int)item.cnv;
                                }
                            }
                        }

                        rows[j].Add(cnvVal.ToString());
                        highlightVals[j].Add(lcfVal);
                    }
                    else
                    {
                        // A day without epochs shows "-" and uses class LCF0, which is white.
                        rows[j].Add("-");
                        highlightVals[j].Add(0);
                    }
                }

                j++;
            }

            string FileData = CreateHtmlFile(serials, dateStrList, rows, highlightVals, this.SelectedGroup, addresses);
            // The dialog opens in the report folder, which is created first if it does not exist.
            string initialDir = GeneralSettings.LocationSettings.GetPhocusHTMLPath();

            if (!Directory.Exists(initialDir))
            {
                Directory.CreateDirectory(initialDir);
            }

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "HTML Files (*.html)|*.html";
            sfd.FilterIndex = 2;
            sfd.RestoreDirectory = true;
            sfd.InitialDirectory = initialDir;
            // Writes the text to the chosen file and then opens it with the system's default
            // program. A failure to open it is only logged.
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filename = sfd.FileName;
                File.WriteAllText(filename, FileData);
                try
                {
                    System.Diagnostics.Process.Start(filename);
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                }
            }
        }

        /// <summary>
        /// Writes the report as a body followed by a style block. The style classes LCF0 to LCF4
        /// colour each day cell by its LCF value. Any exception returns the text "Failed", and
        /// SetupHTMLFile writes that text to the file in place of the report.
        /// </summary>
        public string CreateHtmlFile(List<string> serials, List<string> DateList, List<string>[] rows, List<int>[] lcfvals, string Name, List<string> address)
        {
            string message = "";

            try
            {
                string groupName = "  - " + Properties.Resources.sAllLoggers;

                // When no group is selected, the heading reads "all loggers"; otherwise it shows
                // the group name.
                if (SelectedGroup != Properties.Resources.sSelectText) { groupName = "  -  " + SelectedGroup;  }                       

                message += "<body id=\"bodyClass\">\r\n";
                message += "<div>\r\n";
                message += "</div>\r\n";
                // The heading spans the first and last date labels. DateList must not be empty
                // here.
                message += "<h1>" + DateList.First() + "  -  " + DateList.Last() + groupName + "</h1>\r\n ";
                message += "<div class=\"TableDiv\">\r\n";
                message += "<table id=\"DataReportTable\">\r\n";
                message += "<tr id=\"DataReportTitle\">\r\n";
                message += "<th>" + Properties.Resources.sSerial + "</th>\r\n";
                message += "<th>" + Properties.Resources.sAddress + "</th>\r\n";

                foreach (string d in DateList)
                {
                    string dateString = "";
                    // Keeps the first five characters of each date label. In a culture whose short
                    // date is dd/MM/yyyy, a column header shows only dd/MM.
                    for (int i = 0; i < 5; i++) { dateString += d[i].ToString(); }
                    message += "<th>" + dateString + "</th>\r\n";
                }
                message += "</tr>\r\n";

                for (int j = 0; j < serials.Count(); j++)
                {
                    int i = 0;
                    message += "<tr>\r\n";
                    // The serial and address cells always use the white LCF0 class.
                    message += " <td class =\"LoggerDataCell LCF0\">" + serials.ElementAt(j) + "</td>\r\n";
                    message += " <td class =\"LoggerDataCell LCF0\">" + address.ElementAt(j) + "</td>\r\n";
                    foreach (string r in rows[j])
                    {
                        // i walks the highlight list alongside the row's values, so both lists
                        // must have one entry per date.
                        message += " <td class =\"LoggerDataCell LCF" + lcfvals[j].ElementAt(i) + "\">" + r + "</td>\r\n";
                        i++;
                    }
                    message += "</tr>\r\n";
                }
                message += "</table>\r\n";
                // A legend that pairs the numbers 1 to 4 with their cell colours.
                message += "<table class=\"LCFTable\">\r\n";
                message += "<tr>\r\n";
                message += "<th class=\"TextColour\"> " + Properties.Resources.sLCF + " :</th>\r\n";
                message += "<td></td>\r\n";
                message += "<td class=\"LCFLegend\">1</td>\r\n";
                message += "<td class=\"LCF1\"></td>\r\n";
                message += "<td></td>\r\n";
                message += "<td class=\"LCFLegend\">2</td>\r\n";
                message += "<td class=\"LCF2\"></td>\r\n";
                message += "<td></td>\r\n";
                message += "<td class=\"LCFLegend\"> 3</td>\r\n";
                message += "<td class=\"LCF3\"></td>\r\n";
                message += "<td></td>\r\n";
                message += "<td class=\"LCFLegend\">4</td>\r\n";
                message += "<td class=\"LCF4\"></td>\r\n";
                message += "</tr>\r\n";
                message += "</table>\r\n";
                message += "</div>\r\n";
                message += "</body>\r\n";
                // The style block is written after the body. The classes it defines are the ones
                // the table cells and the legend use.
                message += "<style>\r\n";
                message += "#bodyClass{\r\n";
                message += "min-width:1900;\r\n";
                message += "background-color:white;\r\n";
                message += "font-family: Lucida Grande, Lucida Sans, Arial, sans-serif;\r\n";
                message += "}\r\n";
                message += "#ValmebexLogo{\r\n";
                message += "margin-left: 50px;\r\n";
                message += "}\r\n";
                message += "#Logo{\r\n";
                message += "margin-left: 1250px;\r\n";
                message += "}\r\n";
                message += "h1{\r\n";
                message += "color:#005387;\r\n";
                message += "margin-left: 20px;\r\n";
                message += "margin-top: 60px;\r\n";
                message += "}\r\n";
                message += "#DataReportTable{\r\n";
                message += "border:2px solid grey;\r\n";
                message += "margin-bottom: 10px;\r\n";
                message += "margin-top: 50px;\r\n";
                message += "margin-left: 10px;\r\n";
                message += "}\r\n";
                message += "#DataReportTitle {\r\n";
                message += "height:50px;\r\n";
                message += "background-color:#e6e6e6;\r\n";
                message += "}\r\n";
                message += "#DataReportTitle th {\r\n";
                message += "height: 50px;\r\n";
                message += "background-color: #e6e6e6;\r\n";
                message += "border-right: 2px solid grey;\r\n";
                message += "}\r\n";
                message += ".LoggerData{\r\n";
                message += "border-right: 2px solid grey;\r\n";
                message += "}\r\n";
                message += ".LoggerDataCell {\r\n";
                message += "text-align:center;\r\n";
                message += "font-size:14px;\r\n";
                message += "border-right: 2px solid grey;\r\n";
                message += "border-bottom: 2px solid grey;\r\n";
                message += "}\r\n";
                message += ".LCF0 {\r\n";
                message += "background-color:white;\r\n";
                message += "}\r\n";
                message += ".LCF1 {\r\n";
                message += "background-color:steelblue;\r\n";
                message += "}\r\n";
                message += ".LCF2 {\r\n";
                message += "background-color: green;\r\n";
                message += "}\r\n";
                message += ".LCF3 {\r\n";
                message += "background-color: orange;\r\n";
                message += "}\r\n";
                message += ".LCF4{\r\n";
                message += "background-color: red;\r\n";
                message += "}\r\n";
                message += ".TextColour{\r\n";
                message += "color: black;\r\n";
                message += "}\r\n";
                message += ".LCFLegend {\r\n";
                message += "font-weight: bold;\r\n";
                message += "color: black;\r\n";
                message += "}\r\n";
                message += ".LCFTable {\r\n";
                message += "margin-top: 20px;\r\n";
                message += "margin-bottom: 20px;\r\n";
                message += "}\r\n";
                message += ".TableDiv {\r\n";
                message += "margin-top: 20px;\r\n";
                message += "border-radius: 5px;\r\n";
                message += "width:90%;\r\n";
                message += "background-color:white;\r\n";
                message += "margin-left: 20px;\r\n";
                message += "}\r\n";
                message += "table {\r\n";
                message += "border-collapse: collapse;\r\n";
                message += "border-spacing: 0;\r\n";
                message += "margin-top: 0.75em;\r\n";
                message += "border: 0 none;\r\n";
                message += "}\r\n";
                message += "th {\r\n";
                message += "font-size: 1.2em;\r\n";
                message += "text-align: left;\r\n";
                message += "border: none 0px;\r\n";
                message += "padding-left: 0;\r\n";
                message += "}\r\n";
                message += "th a {\r\n";
                message += "display: block;\r\n";
                message += "position: relative;\r\n";
                message += "}\r\n";
                message += "th a:link, th a:visited, th a:active, th a:hover {\r\n";
                message += "color: #333;\r\n";
                message += "font-weight: 600;\r\n";
                message += "text-decoration: none;\r\n";
                message += "padding: 0;\r\n";
                message += "}\r\n";
                message += "th a:hover {\r\n";
                message += "color: #000;\r\n";
                message += "}\r\n";
                message += "th.asc a, th.desc a {\r\n";
                message += "margin-right: .75em;\r\n";
                message += "}\r\n";
                message += "th.asc a:after, th.desc a:after {\r\n";
                message += "display: block;\r\n";
                message += "position: absolute;\r\n";
                message += "right: 0em;\r\n";
                message += "top: 0;\r\n";
                message += "font-size: 0.75em;\r\n";
                message += "}\r\n";
                message += "th.asc a:after {\r\n";
                message += "content: '▲';\r\n";
                message += "}\r\n";
                message += "th.desc a:after {\r\n";
                message += " content: '▼';\r\n";
                message += "}\r\n";
                message += "td {\r\n";
                message += "padding: 0.25em 2em 0.25em 0em;\r\n";
                message += "border: 0 none;\r\n";
                message += "}\r\n";
                message += "tr.pager td {\r\n";
                message += "padding: 0 0.25em 0 0;\r\n";
                message += "}\r\n";
                message += "</style>\r\n";
            }
            catch
            {
                message = "Failed";
            }

            return message;
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
        }

        /// <summary>
        /// The first call only sets ExportSelected. The second call writes the CSV for the selected
        /// loggers, with the columns chosen by the four check boxes, and then clears it again, even
        /// when the dialog is cancelled.
        /// </summary>
        public void ExportCSV()
        {        
            if (ExportSelected)
            {
                // Perform save date 
                string initialDir = GeneralSettings.LocationSettings.GetCurrentPhocusDBPath() + "/Resources/Files/CSV";
                if (!Directory.Exists(initialDir))
                {
                    Directory.CreateDirectory(initialDir);
                }

                CSVExport csv = new CSVExport(m_SelectedLoggers.ToList(), SerialChecked, GPSChecked, AddressChecked, NoteChecked);
                // The whole CSV is built in memory for the current date range before the dialog
                // opens.
                byte[] bytes = csv.CreateBinaryCSV(StartDate, EndDate);
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                string filename = "\\CSV " + StartDate.ToString("dd_MM_yyyy") + "-" + EndDate.ToString("dd_MM_yyyy") + ".csv";
                sfd.Filter = "CSV Files (*.csv)|*.csv";
                sfd.FilterIndex = 2;
                sfd.RestoreDirectory = true;
                sfd.InitialDirectory = initialDir;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Stream fileStream;
                    // Writes the bytes one at a time to the stream the dialog opens, then closes
                    // it and tries to open the file with the default program.
                    if ((fileStream = sfd.OpenFile()) != null)
                    {
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            fileStream.WriteByte(bytes.ElementAt(i));
                        }
                        fileStream.Close();
                    }
                    try
                    {
                        System.Diagnostics.Process.Start(sfd.FileName);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(TAG, ex);
                    }
                }
                ExportSelected = false;
            }
            else
            {
                ExportSelected = true;
            }
        }

        /// <summary>
        /// Writes the speaker, note and grey images into the resources folder as PNG files. A file
        /// that already exists is left unchanged.
        /// </summary>
        public void CopyFiles()
        {
            string path = GeneralSettings.LocationSettings.GetPhocusResourcesPath();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            Bitmap image = Valmebex.MicroPhocus.Properties.Images.Speaker;

            string stringPath = path + @"/";
            if (!File.Exists(stringPath + "Speaker.png"))
            {
                image.Save(stringPath + "Speaker.png", ImageFormat.Png);
            }

            image = Valmebex.MicroPhocus.Properties.Images.Note;

            stringPath = path + @"/";
            if (!File.Exists(stringPath + "Note.png"))
            {
                image.Save(stringPath + "Note.png", ImageFormat.Png);
            }

            image = Valmebex.MicroPhocus.Properties.Images.Grey;

            stringPath = path + @"/";
            if (!File.Exists(stringPath + "Grey.png"))
            {
                image.Save(stringPath + "Grey.png", ImageFormat.Png);
            }
        }

        /// <summary>
        /// Starts playback, which returns at once, and marks the view as playing. The shared timer
        /// clears that mark after ten seconds, however long the sound actually lasts. Any failure,
        /// such as a missing or unreadable file, is only logged.
        /// </summary>
        public void PlaySoundFile(string Path)
        {
            try
            {
                IsPlaying = true;
                player = new SoundPlayer(Path);
                player.Play();
                SoundTimer.Interval = 1000 * 10;  // 1000 * number of seconds
                SoundTimer.Elapsed += new ElapsedEventHandler(SoundTimer_Elapsed);
                SoundTimer.Start();
            }
            catch (Exception e)
            {
                Log.Error("PlaySound", e);
            }
        }

        /// <summary>
        /// A System.Timers.Timer without a synchronising object raises Elapsed on a thread-pool
        /// thread, so this change notification comes from that thread.
        /// </summary>
        private void SoundTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            IsPlaying = false;
            SoundTimer.Stop();
        }

        /// <summary>
        /// Stops the player that was started last and clears the playing state and the timer.
        /// </summary>
        public void StopSound()
        {
            player.Stop();
            IsPlaying = false;
            SoundTimer.Stop();
        }

        /// <summary>
        /// Opens the comment window for one logger and day. The day is reduced to midnight, because
        /// comments are stored with a midnight timestamp. If no comment exists for that day, an
        /// empty one is inserted and saved first, so that it has an id to give the window.
        /// </summary>
        private void OpenComments(string SerialString, DateTime date)
        {
            var convertedserial = Convert.ToInt32(SerialString, 16);
            DateTime d = new DateTime(date.Year, date.Month, date.Day);
            var comment = context.Comments.Where(l => l.logger_serial == convertedserial && l.timestamp == d).FirstOrDefault();

            if (comment == null)
            {
                comment = (new Comment
                {
                    timestamp = d,
                    logger_serial = convertedserial,
                    comment_text = "",
                });
                context.Comments.Add(comment);
                context.SaveChanges();
            }

            // After SaveChanges, a new comment's database-generated id is expected in comment.id.
            // The window title is the serial followed by the date.
            CommentVM = new CommentViewModel(null, SerialString + " - " + d.ToString("dd-MM-yyyy"), comment.comment_text, convertedserial, d, (int)comment.id);

            RelayCommand ViewCommentCommand = new RelayCommand(p => {
                Mediator.PostMessage(MessageKeys.DisplayCommentWindow, CommentVM);
            });
            var command = new CommandViewModel
            {
                Command = ViewCommentCommand
            };

            command.Command.Execute(this);

        }

        /// <summary>
        /// Opens the histogram for one logger and day, but only if the chosen epoch's first
        /// histogram has at least one bin above zero. Otherwise nothing happens.
        /// </summary>
        private void OpenHistogram(string SerialString, DateTime date)
        {
            var ConvertedSerial = Convert.ToInt32(SerialString, 16);
            List<Epoch> serialEpoches = context.Epoches.Where(e => e.logger_serial == ConvertedSerial && e.start_date_time.Year == date.Year && e.start_date_time.Month == date.Month && e.start_date_time.Day == date.Day).ToList();
            if (serialEpoches != null)
            {
                Epoch ep = new Epoch();
                // With several epochs on the day, the last one that has histograms is chosen. The
                // loop stops early at the first one whose first histogram has a non-zero bin. With
                // exactly one epoch, that epoch is used.
                if (serialEpoches.Count() > 1)
                {
                    foreach (var item in serialEpoches)
                    {
                        if (item.Histograms != null && item.Histograms.Count != 0)
                        {
                            ep = item;
                            if (item.Histograms.First().ListOfBins.Any(l => l > 0))
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    ep = serialEpoches.First();
                }

                if (ep.Histograms != null && ep.Histograms.Count != 0)
                {
                    bool graphzero = true;

                    if (ep.Histograms.First().ListOfBins.Any(l => l > 0))
                    {
                        graphzero = false;
                    }

                    if (!graphzero)
                    {
                        HistogramViewModel h = new HistogramViewModel(null, SerialString, date);

                        RelayCommand ViewReport = new RelayCommand(p =>
                        {
                            // Navigation uses the stored SynchronizationContext and the serial and
                            // date of the clicked cell.
                            Nav.Service.NavigateTo(new HistogramViewModel(m_context, SerialString, date), true);
                        });
                        var command = new CommandViewModel { Command = ViewReport };
                        command.Command.Execute(this);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the mediator reports an updated comment tooltip. It rebuilds the whole table,
        /// and because comments are read untracked, the new comment text appears.
        /// </summary>
        [MediatorMessageSink(MessageKeys.UpdateCommentToolTip)]
        public void PerformUpdate()
        {
            CreateTable();
        }

        /// <summary>
        /// Applies the group chosen in the list and rebuilds the table for the current dates. A
        /// named group uses its members and sends its id to other views. The "no group" entry uses
        /// every logger in the database and sends -1. An empty selection, or a name no group has,
        /// keeps the current loggers. Only a named group resets the page to the first row.
        /// </summary>
        private void UpdateTableWithFilters()
        {
            IsBusy = true;

            try
            {
                if (SelectedGroup != "" && SelectedGroup != Properties.Resources.sSelectText)
                {
                    CurrentRowIndex = 0;
                    List<LoggerViewModel> temp = new List<LoggerViewModel>();
                    var group = context.BatchDetails.Where(g => g.description == SelectedGroup).FirstOrDefault();
                    if (group != null)
                    {
                        foreach (var item in group.Loggers)
                        {
                            temp.Add(new LoggerViewModel
                            {
                                Serial = item.serial
                            });
                        }
                        Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)group.batch_id);
                        m_SelectedLoggers = temp;
                    }
                }
                else
                {
                    Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
                    if (SelectedGroup != "")
                    {
                        List<LoggerViewModel> noselection = new List<LoggerViewModel>();
                        var loggers = context.Loggers.ToList();
                        if (loggers != null)
                        {
                            foreach (var item in loggers)
                            {
                                noselection.Add(new LoggerViewModel
                                {
                                    Serial = item.serial
                                });
                            }
                            m_SelectedLoggers = noselection;

                        }
                    }
                }

                // CreateTable queries the epochs again, so changes made to StartDate and EndDate
                // take effect here.
                PerformUpdate();
            }
            catch (Exception e)
            {
                Log.Error("Update Table", e);
            }
            IsBusy = false;
        }
    }
}
