/*
 * Builds the data behind a histogram screen for one logger and one day. It produces three things:
 * a 3D scene with up to three epoch histograms drawn as point paths over a labelled grid, a 2D
 * OxyPlot chart of each epoch's bins as percentages, and a table of epoch details. Everything is
 * gathered once in the constructor, inside one database adapter. GetDataForChart loads and filters
 * the day's epochs, CreateChartGrid derives MaxVal and DURATION, and the label and path methods
 * fill one Model3DGroup. Later steps read state set by earlier ones, so that order matters. After
 * construction, the epoch visibility flags rebuild the 2D chart, one command swaps views and
 * another exports bins.
 */
using HelixToolkit.Wpf;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Valmebex.MicroPhocus.Application.HelpViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MicroPhocus.UI.Screens.HistogramScreen.MVVM;
using Valmebex.MVVM;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// Every public value is filled during construction; only the properties that call
    /// OnPropertyChanged announce later changes to the view.
    /// </summary>
    public class HistogramViewModel : WorkspaceViewModel
    {
        private SynchronizationContext m_context;

        private const string TAG = "Histogram ViewModel";
        private DataTable m_EpochData;
        private PlotModel m_LineChart;
        /// <summary>
        /// Caps how many epochs get a histogram, a line colour and a 3D path; nothing here changes
        /// it, which keeps the path index in PlotLinePaths within the three point collections.
        /// </summary>
        private int NUMBER_OF_EPOCHS = 3;
        private Vector3D m_GridPos;
        private Vector3D m_GridNorm;
        private Point3D m_GridCenter;
        private Point3D m_GridlengthPos;
        private bool m_ShowErrorMessage;
        private bool m_View2D;
        private bool m_View3D;
        private CommandViewModel m_ChangeD;
        private CommandViewModel m_DownloadHistogramData;
        private int m_GridLength;
        private Point3DCollection m_p1;
        private Point3DCollection m_p2;
        private Point3DCollection m_p3;
        private long m_ConvertedSerial;
        private DateTime m_SelectedDate;
        /// <summary>
        /// Epochs of the selected day in start order, after empty ones are dropped; it may hold
        /// more than three, but only the first three are charted and tabled.
        /// </summary>
        public List<Epoch> EpochList;
        private List<Histogram> m_HistogramList;
        private bool m_EpochOneVisible;
        private bool m_EpochTwoVisible;
        private bool m_EpochThreeVisible;
        private int m_SelectedRow;
        /// <summary>
        /// SelectedLoggerSerial is a hexadecimal string, and selectedDate picks the epochs whose
        /// start shares its short date. The logger must exist, since LogInfo is used without a null
        /// check.
        /// </summary>
        public HistogramViewModel(SynchronizationContext synContext, string SelectedLoggerSerial, DateTime selectedDate)
        {

            using (var context = DbAdapter.GetNewAdapter())
            {
                // Hex parse, for example "1F" gives 31; a string that is not hex throws
                // FormatException before anything else is set.
                ConvertedSerial = Convert.ToInt32(SelectedLoggerSerial, 16);
                string DateString = selectedDate.ToShortDateString();
                var LogInfo = context.Loggers.Find(ConvertedSerial);
                // Min over nullable values skips nulls and yields null when the day has no epochs
                // or none has a duration. Durations are in seconds, so 900 and 1800 give 900,
                // which is shown as 15 minutes.
                int? TotalDuration = LogInfo.Epoches.Where(e => e.start_date_time.ToShortDateString() == DateString).Min(e => e.duration);
                if (TotalDuration != null)
                {
                    TotalDuration /= 60;
                }
                else
                {
                    // Fallback when no duration is stored: 15 minutes with several epochs that
                    // day, 45 with one or none. This count still includes epochs that
                    // GetDataForChart removes later.
                    if (LogInfo.Epoches.Where(e => e.start_date_time.ToShortDateString() == DateString).Count() > 1)
                    {
                        TotalDuration = 15;
                    }
                    else
                    {
                        TotalDuration = 45;
                    }
                }
                // GetDataForChart appends the threshold to this title, so the title has to be
                // built before that call.
                HistogramTitle = Properties.Resources.sOtherHistogram + ": " + SelectedLoggerSerial + " - " + selectedDate.ToShortDateString() + " - " + TotalDuration + Properties.Resources.sMinutesLabel;
                m_context = synContext;

                base.PageHelp = new HistogramHelpViewModel();
                SelectedDate = selectedDate;
                View2D = false;
                View3D = true;
                ShowErrorMessage = false;
                // EpochList is still null at this point, so these setters skip their chart
                // rebuild; SetUp2DChart builds the first chart.
                EpochOneVisible = EpochThreeVisible = EpochTwoVisible = true;
                LineColour4 = Brushes.Black;
                ChangeD = new CommandViewModel
                {
                    DisplayName = Resources.sChangeChart,
                    Description = Resources.sCCDesc,
                    Command = new RelayCommand(p => ChangeDimensions())
                };

                DownloadHistogramData = new CommandViewModel
                {
                    DisplayName = "Export data",
                    Command = new RelayCommand(p => ExportHistogramData())
                };

                // Must run first because it fills EpochList and HistogramList and appends the
                // threshold to the title. The returned date may be one day later, but it only
                // updates this local.
                selectedDate = GetDataForChart(selectedDate, context);

                // Sets MaxVal and DURATION, which every later step reads, and starts the shared
                // Model3DGroup with the dB axis markers.
                CreateChartGrid(out int DefaultGridLength, out Model3DGroup modelGroup, out int MinVal, out int[] MidVal);

                SetUpYAxisLabels(modelGroup, MinVal, MidVal, out Vector3D UP, out Vector3D UP1, out Vector3D FacingX);

                // UP1 and FacingX come from SetUpYAxisLabels; they are passed by ref but are not
                // altered.
                SetUpLineLabels(DefaultGridLength, modelGroup, ref UP1, ref FacingX);

                // currentY is the Y coordinate of the row after the last path: 2 minus 2 per
                // histogram, so three histograms give -4.
                double currentY = PlotLinePaths();

                // A second column of percentage labels is placed on that row only when more than
                // seven epochs passed the filter. These labels use a fixed 900 seconds instead of
                // DURATION, so a MaxVal of 450 reads 50% at the top.
                if (EpochList.Count() > 7)
                {
                    GeometryModel3D minLabel = TextCreator.CreateTextLabelModel3D(MinVal.ToString(), Brushes.Black, true, 1, new Point3D(5, currentY, 0), FacingX, UP);
                    GeometryModel3D label100 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MaxVal, 900)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, currentY, findPercentage(100, 20)), FacingX, UP);
                    GeometryModel3D label50 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[0], 900)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, currentY, findPercentage(50, 20)), FacingX, UP);
                    GeometryModel3D label25 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[1], 900)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, currentY, findPercentage(25, 20)), FacingX, UP);
                    GeometryModel3D label75 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[2], 900)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, currentY, findPercentage(75, 20)), FacingX, UP);

                    modelGroup.Children.Add(minLabel);
                    modelGroup.Children.Add(label100);
                    modelGroup.Children.Add(label50);
                    modelGroup.Children.Add(label25);
                    modelGroup.Children.Add(label75);
                }

                // Publishes the finished 3D group as HistogramModel and builds the initial 2D
                // chart.
                SetUp2DChart(modelGroup);

                CreateDataTable();
            }
        }

        /// <summary>
        /// Leaves every member at its default: EpochList and HistogramList stay null and no chart
        /// or table is built.
        /// </summary>
        public HistogramViewModel()
        {
        }

        public DataTable EpochData
        {
            get
            {
                return m_EpochData;
            }
            set
            {
                m_EpochData = value;
                base.OnPropertyChanged(() => EpochData);
            }
        }

        /// <summary>
        /// Assigned once in SetUp2DChart; it raises no change notification, so a later reassignment
        /// would not reach the view.
        /// </summary>
        public Model3D HistogramModel { get; set; }

        public PlotModel LineChart
        {
            get
            {
                return m_LineChart;
            }
            set
            {
                m_LineChart = value;
                base.OnPropertyChanged(() => LineChart);
            }
        }

        /// <summary>
        /// The grid placement values are fixed by CreateChartGrid and raise no change notification.
        /// </summary>
        public Vector3D GridPos
        {
            get
            {
                return m_GridPos;
            }
            set
            {
                m_GridPos = value;
            }
        }

        public Vector3D GridNorm
        {
            get
            {
                return m_GridNorm;
            }
            set
            {
                m_GridNorm = value;
            }
        }

        public Point3D GridCenter
        {
            get
            {
                return m_GridCenter;
            }
            set
            {
                m_GridCenter = value;
            }
        }

        public Point3D GridLengthPos
        {
            get
            {
                return m_GridlengthPos;
            }
            set
            {
                m_GridlengthPos = value;
            }
        }

        /// <summary>
        /// Always 5 after CreateChartGrid, whatever the epoch count.
        /// </summary>
        public int GridWidth { get; set; }

        public int ChartWidth { get; set; }

        public int ChartHeight { get; set; }

        public bool ShowErrorMessage
        {
            get
            {
                return this.m_ShowErrorMessage;
            }
            set
            {
                this.m_ShowErrorMessage = value;
                base.OnPropertyChanged(() => ShowErrorMessage);
            }
        }

        public string EpochErrorMessage => Resources.sEpochLogErrorMessage;

        public bool View2D
        {
            get
            {
                return m_View2D;
            }
            set
            {
                m_View2D = value;
                base.OnPropertyChanged(() => View2D);
            }
        }

        public bool View3D
        {
            get
            {
                return m_View3D;
            }
            set
            {
                m_View3D = value;
                base.OnPropertyChanged(() => View3D);
            }
        }

        public CommandViewModel ChangeD
        {
            get
            {
                return m_ChangeD;
            }
            set
            {
                m_ChangeD = value;
                base.OnPropertyChanged(() => ChangeD);
            }
        }

        public CommandViewModel DownloadHistogramData
        {
            get
            {
                return m_DownloadHistogramData;
            }
            set
            {
                m_DownloadHistogramData = value;
                base.OnPropertyChanged(() => DownloadHistogramData);
            }
        }

        public int GridLength
        {
            get
            {
                return m_GridLength;
            }
            set
            {
                m_GridLength = value;
            }
        }

        public string HistogramTitle { get; set; }

        /// <summary>
        /// 3D path of the first histogram in HistogramList, one point per bin; POINTS2 and POINTS3
        /// hold the second and third. PlotLinePaths fills them without change notification.
        /// </summary>
        public Point3DCollection POINTS1
        {
            get
            {
                return m_p1;
            }
            set
            {
                m_p1 = value;
            }
        }

        public Point3DCollection POINTS2
        {
            get
            {
                return m_p2;
            }
            set
            {
                m_p2 = value;
            }
        }

        public Point3DCollection POINTS3
        {
            get
            {
                return m_p3;
            }
            set
            {
                m_p3 = value;
            }
        }

        /// <summary>
        /// Brushes for the first three epochs, taken from their lcf through SetLineColour; a brush
        /// stays unset when fewer epochs exist.
        /// </summary>
        public Brush LineColour { get; set; }

        public Brush LineColour2 { get; set; }

        public Brush LineColour3 { get; set; }

        public Brush LineColour4 { get; set; }

        /// <summary>
        /// Primary key for context.Loggers.Find. GetDataForChart reads it again, so it has to be
        /// set before that call, as the constructor does.
        /// </summary>
        public long ConvertedSerial
        {
            get
            {
                return m_ConvertedSerial;
            }
            set
            {
                m_ConvertedSerial = value;
                base.OnPropertyChanged(() => ConvertedSerial);
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return m_SelectedDate;
            }
            set
            {
                m_SelectedDate = value;
                base.OnPropertyChanged(() => SelectedDate);
            }
        }

        /// <summary>
        /// Largest raw bin value across HistogramList, or 0 when that list is empty. The 3D heights
        /// and the rebuilds triggered by the visibility flags are scaled against it.
        /// </summary>
        public int MaxVal { get; set; }

        /// <summary>
        /// Holds at most one histogram per epoch for the first three epochs, in epoch order, and
        /// each one has at least one bin. An epoch without a match is skipped, so an index here
        /// need not match the same index in EpochList.
        /// </summary>
        public List<Histogram> HistogramList
        {
            get
            {
                return m_HistogramList;
            }
            set
            {
                m_HistogramList = value;
                base.OnPropertyChanged(() => HistogramList);
            }
        }

        /// <summary>
        /// Each of the three visibility flags rebuilds LineChart right away with MaxVal as the axis
        /// limit, whereas the constructor's first chart uses 100. The flag is stored before the
        /// rebuild so CreateEpochChart reads the new value.
        /// </summary>
        public bool EpochOneVisible
        {
            get
            {
                return m_EpochOneVisible;
            }
            set
            {
                m_EpochOneVisible = value;
                if (EpochList != null && EpochList.Count > 0)
                {
                    LineChart = CreateEpochChart(EpochList, MaxVal);
                }
                base.OnPropertyChanged(() => EpochOneVisible);
            }
        }

        public bool EpochTwoVisible
        {
            get
            {
                return m_EpochTwoVisible;
            }
            set
            {
                m_EpochTwoVisible = value;
                if (EpochList != null && EpochList.Count > 0)
                {
                    LineChart = CreateEpochChart(EpochList, MaxVal);
                }
                base.OnPropertyChanged(() => EpochTwoVisible);
            }
        }

        public bool EpochThreeVisible
        {
            get
            {
                return m_EpochThreeVisible;
            }
            set
            {
                m_EpochThreeVisible = value;
                if (EpochList != null && EpochList.Count > 0)
                {
                    LineChart = CreateEpochChart(EpochList, MaxVal);
                }
                base.OnPropertyChanged(() => EpochThreeVisible);
            }
        }

        public int SelectedRow
        {
            get
            {
                return m_SelectedRow;
            }
            set
            {
                m_SelectedRow = value;
                base.OnPropertyChanged(() => SelectedRow);
            }
        }

        /// <summary>
        /// Set by SetUpLineLabels from the epoch count; both stay false when no epoch remains.
        /// </summary>
        public bool TwoEpochs { get; set; }

        public bool ThreeEpochs { get; set; }

        /// <summary>
        /// Seconds per epoch used for percentages: the first epoch's duration, or 900 when it is
        /// missing.
        /// </summary>
        public int DURATION { get; set; }

        /// <summary>
        /// Loads the logger's epochs that start on selectedDate and drops empty ones. For up to
        /// three epochs it picks one histogram each and sets the line colours. It also sets the
        /// error flag and the threshold part of the title. It returns selectedDate, moved on by one
        /// day when a histogram was found on the following day.
        /// </summary>
        private DateTime GetDataForChart(DateTime selectedDate, MicroPhocusEntities context)
        {
            var LogInfo = context.Loggers.Find(ConvertedSerial);
            string DateString = selectedDate.ToShortDateString();
            // Dates are matched by short-date string, so the time of day is ignored; OrderBy makes
            // epoch 1, 2 and 3 follow start order.
            EpochList = LogInfo.Epoches.Where(e => e.start_date_time.ToShortDateString() == DateString).OrderBy(e => e.start_date_time).ToList();

            // Iterates a copy so items can be removed from EpochList inside the loop. Only the
            // first histogram is tested, and an epoch with no histograms is kept. Bins 0,0,0
            // remove the epoch; 0,3,0 keep it.
            foreach (var item in EpochList.ToList())
            {
                if (item.Histograms != null && item.Histograms.Count > 0)
                {
                    bool remove = true;
                    foreach (var Value in item.Histograms.First().ListOfBins)
                    {
                        if (Value > 0)
                        {
                            remove = false;
                        }
                    }
                    if (remove)
                    {
                        EpochList.Remove(item);
                    }
                }
            }

            // More than three epochs raises the error flag, but the first three are still charted.
            if (EpochList.Count() > 3)
            {
                ShowErrorMessage = true;
            }

            HistogramList = new List<Histogram>();
            int Counter = 0;
            //Lowest certainty factor which is automatically set to the lowest possible value of 1.
            int LowestCF = 1;
            foreach (Epoch item in EpochList)
            {
                // Counter advances for every epoch within the cap, even when no histogram is
                // found, so colours follow positions in EpochList.
                if (Counter < NUMBER_OF_EPOCHS)
                {
                    if (Counter == 0)
                    {
                        // lcf must have a value for each of these epochs, because .Value on an
                        // empty nullable throws.
                        LineColour = SetLineColour((int)item.lcf.Value);
                    }
                    if (Counter == 1)
                    {
                        LineColour2 = SetLineColour((int)item.lcf.Value);
                    }
                    if (Counter == 2)
                    {
                        LineColour3 = SetLineColour((int)item.lcf.Value);
                    }
                    if (item.lcf > LowestCF)
                    {
                        LowestCF = (int)item.lcf.Value;
                    }

                    if (item.Histograms.Count() > 0)
                    {
                        // Prefers a histogram with bins that is stamped on the same calendar day
                        // as the epoch's start.
                        Histogram hg = item.Histograms.Where(h => h.ListOfBins.Count() > 0 && h.timestamp.Date == item.start_date_time.Date).FirstOrDefault();
                        if (hg != null)
                        {
                            HistogramList.Add(hg);
                        }
                        else
                        {
                            // Otherwise look on the day after the epoch's start, for example when
                            // a recording runs past midnight. A successful lookup leaves
                            // selectedDate advanced by one day for the return value.
                            DateTime nextDay = item.start_date_time.AddDays(1);
                            hg = item.Histograms.Where(h => h.timestamp.ToShortDateString() == nextDay.ToShortDateString() && h.ListOfBins.Count() > 0).FirstOrDefault();
                            if (hg != null)
                            {
                                HistogramList.Add(hg);
                                // After one advance, selectedDate plus a day no longer equals
                                // nextDay, so the date moves by at most one day in total.
                                if (selectedDate.AddDays(1).ToShortDateString() == nextDay.ToShortDateString())
                                {
                                    selectedDate = selectedDate.AddDays(1);
                                }
                            }
                        }
                    }
                    Counter++;
                }
            }
            LowestCF = (int)EpochList.Min(e => e.lcf).Value;
            try
            {
                // custom_threshold.Value throws when the logger has no custom threshold, which
                // sends control to the fallback; any other exception here does the same.
                HistogramTitle += " - " + Properties.Resources.sThreshold + ": " + EpochList.First().Logger.custom_threshold.Value.ToString() + "dB";
            }
            catch (Exception)
            {
                // The fallback uses the first epoch's TH2, writing 20 into the in-memory entity
                // when it is null. EpochList.First() throws here if no epoch remained.
                if (EpochList.First().TH2 == null)
                {
                    EpochList.First().TH2 = 20;
                }
                HistogramTitle += " - " + Properties.Resources.sThreshold + ": " + EpochList.First().TH2.Value.ToString() + "dB";
            }
            return selectedDate;
        }

        /// <summary>
        /// Sets the grid geometry, MaxVal, DURATION and the three mid-scale values, and adds the dB
        /// axis markers to a new model group.
        /// </summary>
        private void CreateChartGrid(out int DefaultGridLength, out Model3DGroup modelGroup, out int MinVal, out int[] MidVal)
        {
            DefaultGridLength = 101;
            // -101 / 2 is -50 in integer division before the conversion to double, so y is -47.
            double y = -DefaultGridLength / 2 + 3;

            int DefaultGridWidth = 5;

            GridWidth = EpochList.Count() * 2 - 1;

            if (GridWidth > DefaultGridWidth)
            {
                GridWidth = DefaultGridWidth;
            }

            // Both branches leave GridWidth at 5 and DefaultGridWidth at -5 / 2 + 2, which is 0 in
            // integer arithmetic.
            if (GridWidth < DefaultGridWidth)
            {
                GridWidth = DefaultGridWidth;
                DefaultGridWidth = -GridWidth / 2 + 2;
            }
            else
            {
                DefaultGridWidth = -GridWidth / 2 + 2;
            }

            GridLength = DefaultGridLength;
            GridPos = new Vector3D(0, 0, -23 + 33);
            GridNorm = new Vector3D(1, 0, 1);
            GridCenter = new Point3D(3.7, 0, -23 + 33);
            GridLengthPos = new Point3D(y, DefaultGridWidth, 0);
            modelGroup = new Model3DGroup();

            MinVal = 0;
            MaxVal = 0;

            if (HistogramList.Any())
            {
                // Seeding with the first bin lets the loop below find the true maximum; an empty
                // bin list seeds 0.
                MaxVal = HistogramList.First().ListOfBins.FirstOrDefault();
            }


            foreach (Histogram h in HistogramList)
            {
                foreach (var Value in h.ListOfBins)
                {
                    if (Value > MaxVal)
                    {
                        MaxVal = Value;
                    }
                }
            }
            try
            {
                // Throws when EpochList is empty or the first duration is null; in either case
                // DURATION falls back to 900.
                DURATION = EpochList.First().duration.Value;
            }
            catch (Exception)
            {
                DURATION = 900;
            }
            MidVal = new int[3];
            // Integer division: a MaxVal of 450 gives 225, 112 and 336 for the 50, 25 and 75
            // percent labels.
            MidVal[0] = (MinVal + MaxVal) / 2;
            MidVal[1] = ((MinVal + MaxVal) / 4);
            MidVal[2] = (((MinVal + MaxVal) / 4) * 3);
            double z = 2.0;
            double x = 3.0;

            // Markers run along X from 3 downward, one unit per bin, matching PlotLinePaths. Every
            // tenth bin gets its number: 0 at X 3, 10 at X -7, up to 90 at X -87. Label 100 lands
            // at -96 and the DB label three units further, at -99. Here z is the Y coordinate, so
            // the markers sit at Y 5, in front of the first row.
            for (int p = 0; p < 100; p++)
            {
                if (p % 10 == 0)
                {
                    GeometryModel3D XInverseMarker = TextCreator.CreateTextLabelModel3D(p.ToString(), Brushes.Black, true, .75, new Point3D(x, z + 3, 0), new Vector3D(0, -2, 0), new Vector3D(1, 0, 0));
                    modelGroup.Children.Add(XInverseMarker);
                }
                if (p == 99)
                {
                    GeometryModel3D XInverseMarker = TextCreator.CreateTextLabelModel3D((p + 1).ToString(), Brushes.Black, true, .75, new Point3D(x, z + 3, 0), new Vector3D(0, -2, 0), new Vector3D(1, 0, 0));
                    modelGroup.Children.Add(XInverseMarker);

                    x -= 3;
                    GeometryModel3D DBMarker = TextCreator.CreateTextLabelModel3D("DB", Brushes.Black, true, .75, new Point3D(x, z + 3, 1), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));
                    modelGroup.Children.Add(DBMarker);
                }
                x -= 1;
            }
        }

        /// <summary>
        /// Adds percentage labels at X 5, Y 3, beside the first path, and returns the orientation
        /// vectors the other label code reuses. Heights are findPercentage(p, 20): 100 sits at 20,
        /// 75 at 15, 50 at 10 and 25 at 5. That matches the 0 to 20 scale in PlotLinePaths. The
        /// text is the value as a percentage of DURATION, rounded by Convert.ToInt32.
        /// </summary>
        private void SetUpYAxisLabels(Model3DGroup modelGroup, int MinVal, int[] MidVal, out Vector3D UP, out Vector3D UP1, out Vector3D FacingX)
        {
            UP = new Vector3D(0, 0, 1);
            UP1 = new Vector3D(0, -1, 0);
            FacingX = new Vector3D(1, 0, 0);


            GeometryModel3D minLabel = TextCreator.CreateTextLabelModel3D(MinVal.ToString(), Brushes.Black, true, 1, new Point3D(5, 3, 0), FacingX, UP);
            GeometryModel3D label100 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MaxVal, DURATION)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, 3, findPercentage(100, 20)), FacingX, UP);
            GeometryModel3D label50 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[0], DURATION)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, 3, findPercentage(50, 20)), FacingX, UP);
            GeometryModel3D label25 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[1], DURATION)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, 3, findPercentage(25, 20)), FacingX, UP);
            GeometryModel3D label75 = TextCreator.CreateTextLabelModel3D(Convert.ToInt32(getPercentage(MidVal[2], DURATION)).ToString() + "%", Brushes.Black, true, 1, new Point3D(5, 3, findPercentage(75, 20)), FacingX, UP);

            modelGroup.Children.Add(minLabel);
            modelGroup.Children.Add(label100);
            modelGroup.Children.Add(label50);
            modelGroup.Children.Add(label25);
            modelGroup.Children.Add(label75);
        }

        /// <summary>
        /// Labels the row of each of the first three epochs at both ends of the grid, X -102 and X
        /// 8, at Y 2, 0 and -2 to match the path rows. Colours come from lcf through getTextColour.
        /// Labels follow positions in EpochList, while paths follow positions in HistogramList.
        /// </summary>
        private void SetUpLineLabels(int DefaultGridLength, Model3DGroup modelGroup, ref Vector3D UP1, ref Vector3D FacingX)
        {
            if (EpochList.Count() > 0)
            {
                GeometryModel3D EpochModal = TextCreator.CreateTextLabelModel3D(Resources.sEpoch1Label, getTextColour((int)EpochList.ElementAt(0).lcf.Value), true, 1.5, new Point3D(-DefaultGridLength - 1, 2, 0), FacingX, UP1);
                GeometryModel3D EpochModal2 = TextCreator.CreateTextLabelModel3D(Resources.sEpoch1Label, getTextColour((int)EpochList.ElementAt(0).lcf.Value), true, 1.5, new Point3D(8, 2, 0), FacingX, UP1);
                modelGroup.Children.Add(EpochModal);
                modelGroup.Children.Add(EpochModal2);
                TwoEpochs = ThreeEpochs = false;
            }
            if (EpochList.Count() > 1)
            {
                GeometryModel3D EpochModal = TextCreator.CreateTextLabelModel3D(Resources.sEpoch2Label, getTextColour((int)EpochList.ElementAt(1).lcf.Value), true, 1.5, new Point3D(-DefaultGridLength - 1, 0, 0), FacingX, UP1);
                GeometryModel3D EpochModal2 = TextCreator.CreateTextLabelModel3D(Resources.sEpoch2Label, getTextColour((int)EpochList.ElementAt(1).lcf.Value), true, 1.5, new Point3D(8, 0, 0), FacingX, UP1);
                modelGroup.Children.Add(EpochModal);
                modelGroup.Children.Add(EpochModal2);
                TwoEpochs = true;
            }
            if (EpochList.Count() > 2)
            {
                GeometryModel3D EpochModal = TextCreator.CreateTextLabelModel3D(Resources.sEpoch3Label, getTextColour((int)EpochList.ElementAt(2).lcf.Value), true, 1.5, new Point3D(-DefaultGridLength - 1, -2, 0), FacingX, UP1);
                GeometryModel3D EpochModal2 = TextCreator.CreateTextLabelModel3D(Resources.sEpoch3Label, getTextColour((int)EpochList.ElementAt(2).lcf.Value), true, 1.5, new Point3D(8, -2, 0), FacingX, UP1);
                modelGroup.Children.Add(EpochModal);
                modelGroup.Children.Add(EpochModal2);
                ThreeEpochs = true;
            }
        }

        public struct LineChartData
        {
            public int CumulativeBinValue;
            public int BinNumber;
        }

        /// <summary>
        /// Turns each histogram into a row of 3D points. X runs from 3 down by 1 per bin, Y is 2, 0
        /// and -2 for successive histograms, and heights are scaled so MaxVal reaches 20. A bin of
        /// 225 with MaxVal 450 is 50 percent, giving height 10. Returns the Y of the row after the
        /// last one.
        /// </summary>
        private double PlotLinePaths()
        {
            POINTS1 = new Point3DCollection();
            POINTS2 = new Point3DCollection();
            POINTS3 = new Point3DCollection();

            Random random = new Random();
            var count = 0;
            double x = 3.0;
            double z = 2.0;
            double y = 0.0;

            foreach (Histogram item in HistogramList)
            {
                foreach (var Value in item.ListOfBins)
                {
                    y = Value;
                    if (y != 0)
                    {
                        double Percentage = getPercentage(y, MaxVal);
                        y = findPercentage(Percentage, 20);
                    }
                    // Adds a random amount under 0.0001 to every height, zero bins included, so no
                    // point sits exactly at its computed value.
                    y += (random.NextDouble() * 0.0001) + 0;
                    // In this Point3D, the variable z is the Y coordinate and y is the height.
                    var point = new Point3D(x, z, y);
                    // count stays within 0 to 2 because HistogramList never holds more than three
                    // entries.
                    switch (count)
                    {
                        case 0:
                            POINTS1.Add(point);
                            break;
                        case 1:
                            POINTS2.Add(point);
                            break;
                        case 2:
                            POINTS3.Add(point);
                            break;
                    }
                    x -= 1;
                }
                count += 1;
                // Resets X and steps down to the next row.
                x = 3;
                z -= 2;
            }
            return z;
        }

        private void SetUp2DChart(Model3DGroup modelGroup)
        {
            // The 3D scene is published only here, after every label and axis marker has been
            // added.
            HistogramModel = modelGroup;

            LineChartData[] LineChartData = new LineChartData[100];

            for (int i = 0; i < 100; i++)
            {
                LineChartData[i].CumulativeBinValue = 0;
            }

            foreach (Epoch item in EpochList)
            {
                int BinCount = 0;
                Histogram h = item.Histograms.FirstOrDefault();
                if (h != null)
                {
                    foreach (var Value in h.ListOfBins)
                    {
                        LineChartData[BinCount].BinNumber = BinCount + 1;
                        LineChartData[BinCount].CumulativeBinValue += Value;
                        BinCount++;
                    }
                }
            }

            for (int i = 0; i < 100; i++)
            {
                // Expressed as a percentage of the total recorded seconds, which is the epoch
                // count times DURATION (the first epoch's duration, or 900 when it has none).
                LineChartData[i].CumulativeBinValue = (int)getPercentage(LineChartData[i].CumulativeBinValue, (EpochList.Count() * DURATION));
            }
            // The first chart uses 100 as its axis limit, so its Y axis stops at 105 percent.
            LineChart = CreateEpochChart(EpochList, 100);
        }

        private Material getColour(int value)
        {
            Material Green = MaterialHelper.CreateMaterial(Colors.Green);
            Material Red = MaterialHelper.CreateMaterial(Colors.Red);
            Material Purple = MaterialHelper.CreateMaterial(Colors.Purple);

            switch (value)
            {
                case 0:
                    return Red;

                case 1:
                    return Green;

                default:
                    return Purple;
            }
        }

        /// <summary>
        /// Maps lcf 1, 2 and 3 to steel blue, green and orange, and anything else to red.
        /// getTextColour and SetLineColour use the same mapping, so an epoch has one colour across
        /// 3D labels, brushes and 2D lines.
        /// </summary>
        private OxyColor GetColour(int value)
        {
            switch (value)
            {
                case 1:
                    return OxyColors.SteelBlue;

                case 2:
                    return OxyColors.Green;

                case 3:
                    return OxyColors.Orange;

                default:
                    return OxyColors.Red;
            }
        }

        private System.Windows.Media.SolidColorBrush getTextColour(int value)
        {
            SolidColorBrush Steel = Brushes.SteelBlue;
            SolidColorBrush Red = Brushes.Red;
            SolidColorBrush Green = Brushes.Green;
            SolidColorBrush Orange = Brushes.Orange;

            switch (value)
            {
                case 1:
                    return Steel;

                case 2:
                    return Green;

                case 3:
                    return Orange;

                default:
                    return Red;
            }
        }

        /// <summary>
        /// Shifts value down by one before the switch, so lcf 1 lands on case 0; 0, 4 or negative
        /// values fall through to red.
        /// </summary>
        public Brush SetLineColour(int value)
        {
            value--;
            switch (value)
            {
                case 0:
                    return Brushes.SteelBlue;

                case 1:
                    return Brushes.Green;

                case 2:
                    return Brushes.Orange;
            }
            return Brushes.Red;
        }

        private PlotModel CreateChart(LineChartData[] CDL, int MaxVal)
        {
            var plot = new PlotModel();

            var categoryAxis = new CategoryAxis
            {
                AbsoluteMinimum = -1,
                AbsoluteMaximum = 100,
                GapWidth = 0,
                TickStyle = TickStyle.Inside,
                Title = "dB"
            };

            var oxyaxis = new LinearAxis
            {
                Title = "%",
                TitleFontSize = 16,
                AbsoluteMinimum = 0,
                MaximumPadding = .06,
                MinimumPadding = 0,
                AbsoluteMaximum = MaxVal + 5,
                MajorGridlineStyle =  LineStyle.Solid,
                MinorGridlineStyle =  LineStyle.Dot
            };

            var series = new LineSeries { LineStyle =  LineStyle.Automatic };

            series.Color = OxyColor.FromArgb(255, 0, 0, 0);

            double Count = 0;
            foreach (var item in CDL)
            {
                if (Count % 2 == 0)
                {
                    categoryAxis.Labels.Add((item.BinNumber - 1).ToString());
                }
                else
                {
                    categoryAxis.Labels.Add("");
                }
                series.Points.Add(new DataPoint(Count, item.CumulativeBinValue));
                Count++;
            }
            plot.Axes.Add(categoryAxis);// as primary axis
            plot.Series.Add(series);
            plot.Axes.Add(oxyaxis);
            return plot;
        }

        /// <summary>
        /// One line per visible epoch. Visibility is by position in start order (0 to 2), not by an
        /// epoch's identity. Bins are plotted as a percentage of the first epoch's duration, or of
        /// DURATION when it has none. For example, 90 of 900 seconds plots as 10. The Y axis cannot
        /// scroll past MaxVal + 5.
        /// </summary>
        private PlotModel CreateEpochChart(List<Epoch> EL, int MaxVal)
        {
            var plot = new PlotModel();

            var categoryAxis = new CategoryAxis
            {
                AbsoluteMinimum = -1,
                AbsoluteMaximum = 100,
                GapWidth = 0,
                TickStyle = TickStyle.Inside,
                Title = "dB"
            };

            var oxyaxis = new LinearAxis
            {
                Title = "%",
                TitleFontSize = 16,
                AbsoluteMinimum = 0,
                MaximumPadding = .06,
                MinimumPadding = 0,
                AbsoluteMaximum = MaxVal + 5,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot
            };

            // Labels every second bin with its number and leaves the others blank, 100 categories
            // in all.
            for (int Count = 0; Count < 100; Count++)
            {
                if (Count % 2 == 0)
                {
                    categoryAxis.Labels.Add(Count.ToString());
                }
                else
                {
                    categoryAxis.Labels.Add("");
                }
            }
            int i = 0;
            // i counts every epoch, shown or not, so the flags always refer to positions 0 to 2 in
            // start order; later epochs are counted but never drawn.
            foreach (var epoch in EL.OrderBy(e => e.start_date_time))
            {
                if ((i == 0 && EpochOneVisible) || (i == 1 && EpochTwoVisible) || (i == 2 && EpochThreeVisible))
                {
                    var series = new LineSeries { LineStyle = LineStyle.Automatic };
                    series.Color = GetColour((int)epoch.lcf.Value);
                    double XPos = 0;
                    // Unlike GetDataForChart, this uses only a histogram on the start's calendar
                    // day; an epoch whose bins fall on the next day gets no line and no legend
                    // entry.
                    var hist = epoch.Histograms.Where(h => h.ListOfBins.Count() > 0 && h.timestamp.Date == epoch.start_date_time.Date).FirstOrDefault();
                    if (hist != null)
                    {
                        foreach (var Value in hist.ListOfBins)
                        {
                            // Zero bins are plotted as 0 without a division; nonzero bins become a
                            // percentage.
                            if (Value != 0)
                            {
                                double NewValue = getPercentage(Value, EL.First().duration ?? DURATION);
                                series.Points.Add(new DataPoint(XPos, NewValue));
                            }
                            else
                            {
                                series.Points.Add(new DataPoint(XPos, Value));
                            }
                            XPos++;
                        }
                        series.Title = Properties.Resources.sEpochLabel + (i + 1).ToString();
                        plot.Series.Add(series);
                    }
                }
                i++;
            }
            plot.Axes.Add(categoryAxis);
            plot.Axes.Add(oxyaxis);

            plot.IsLegendVisible = true;
            return plot;
        }

        /// <summary>
        /// Expresses a as a percentage of b, so 90 of 900 gives 10. The maths is in doubles, so a b
        /// of 0 gives infinity or NaN rather than an exception.
        /// </summary>
        private double getPercentage(double a, double b)
        {
            return (a / b) * 100;
        }

        /// <summary>
        /// Takes a percent of b, so 50 percent of the 20-unit height gives 10; it reverses
        /// getPercentage when scaling to chart units.
        /// </summary>
        private double findPercentage(double a, double b)
        {
            return (a * b) / 100;
        }

        /// <summary>
        /// Keeps exactly one of View2D and View3D true; the constructor starts in 3D, so the first
        /// call switches to 2D.
        /// </summary>
        private void ChangeDimensions()
        {
            if (this.View2D)
            {
                this.View3D = true;
                this.View2D = false;
            }
            else
            {
                this.View3D = false;
                this.View2D = true;
            }
        }

        /// <summary>
        /// Writes one line per histogram in HistogramList: its timestamp, then its bins, comma
        /// separated, such as a timestamp followed by 0,5,12. Cancelling the dialog writes nothing;
        /// an existing file is overwritten; an empty list writes an empty file.
        /// </summary>
        private void ExportHistogramData()
        {


            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "Document";
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text documents (.txt)|*.txt";

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                string path = dlg.FileName;
                StringBuilder newFile = new StringBuilder();
                foreach(var item in HistogramList)
                {
                    string TimeStamp = item.timestamp.ToString();
                    // Aggregate without a seed needs at least one bin, and both lookups in
                    // GetDataForChart keep only histograms that have one.
                    string Bins = item.ListOfBins.Select(p => p.ToString()).Aggregate((p1, p2) => p1 + "," + p2);
                    string newText = string.Format("{0},{1}{2}", TimeStamp, Bins, Environment.NewLine);
                    newFile.Append(newText);
                }
                
                File.WriteAllText(path, newFile.ToString());
            }
        }

        private void SetEpochVisibility(int value)
        {
            if (value == 0)
            {
                EpochOneVisible = true;
                EpochTwoVisible = false;
                EpochThreeVisible = false;
                LineChart = CreateEpochChart(EpochList, MaxVal);
            }
            if (value == 1)
            {
                EpochOneVisible = false;
                EpochTwoVisible = true;
                EpochThreeVisible = false;
                LineChart = CreateEpochChart(EpochList, MaxVal);
            }
            if (value == 2)
            {
                EpochOneVisible = false;
                EpochTwoVisible = false;
                EpochThreeVisible = true;
                LineChart = CreateEpochChart(EpochList, MaxVal);
            }
            if (value == -1)
            {
                EpochOneVisible = true;
                EpochTwoVisible = true;
                EpochThreeVisible = true;
                LineChart = CreateEpochChart(EpochList, MaxVal);
            }
        }

        /// <summary>
        /// Builds one row of strings for each of the first three epochs: label, start time, length
        /// in minutes, cnv and lcf. It has to follow GetDataForChart, which filters EpochList.
        /// </summary>
        private void CreateDataTable()
        {
            EpochData = new DataTable();
            EpochData.Columns.Add(new DataColumn(Resources.sEpochLabel));
            EpochData.Columns.Add(new DataColumn(Resources.sStartTimeLabel));
            EpochData.Columns.Add(new DataColumn(Resources.sEpochLength));
            EpochData.Columns.Add(new DataColumn(Resources.sCNV));
            EpochData.Columns.Add(new DataColumn(Resources.sLCF));

            for (int i = 0; i < EpochList.Count(); i++)
            {
                if (i < 3)
                {
                    EpochData.Rows.Add();
                    string duration = "";
                    if (EpochList[i].duration != null)
                    {
                        // Integer minutes: 900 seconds gives 15, and 899 gives 14.
                        duration = (EpochList[i].duration / 60) + " " + Resources.sMinutesLabel;
                    }
                    else if (EpochList.Count() > 1)
                    {
                        duration = 15 + " " + Resources.sMinutesLabel;
                    } else
                    {
                        duration = 45 + " " + Resources.sMinutesLabel;
                    }
                    // The row was added earlier in the same pass, so Rows[i] exists here.
                    if (i == 0)
                    {
                        EpochData.Rows[i].SetField(EpochData.Columns[0], Resources.sEpoch1Label);
                    }
                    if (i == 1)
                    {
                        EpochData.Rows[i].SetField(EpochData.Columns[0], Resources.sEpoch2Label);
                    }
                    if (i == 2)
                    {
                        EpochData.Rows[i].SetField(EpochData.Columns[0], Resources.sEpoch3Label);
                    }
                    EpochData.Rows[i].SetField(EpochData.Columns[1], EpochList[i].start_date_time.ToString());
                    EpochData.Rows[i].SetField(EpochData.Columns[2], duration);
                    EpochData.Rows[i].SetField(EpochData.Columns[3], EpochList[i].cnv.ToString());
                    EpochData.Rows[i].SetField(EpochData.Columns[4], EpochList[i].lcf.ToString());
                }
            }
        }
    }
}
