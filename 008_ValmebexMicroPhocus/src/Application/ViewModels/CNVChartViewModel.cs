using HelixToolkit.Wpf;
using Valmebex.Common.Phocus.Utilities;
using Valmebex.MicroPhocus.Application.HelpViewModels;
using Valmebex.MicroPhocus.Application.Service;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Valmebex.Phocus.PhocusCore;
using Valmebex.Phocus.Usb;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Convert = System.Convert;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
namespace Valmebex.MicroPhocus.Application.ViewModels
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    /// <summary>
    /// 3D chart to show CNV values
    /// </summary>
    public class CNVChartViewModel : WorkspaceViewModel
    {


        private const string TAG = "3DChart ViewModel";
        /// <summary>
        /// keeps track of the calling views thread for UI updates
        /// </summary>
        private SynchronizationContext m_context;
        private long m_LoggerSerial;
        private DateTime m_StartDate;
        private DateTime m_EndDate;

        private Vector3D m_GridPos;
        private Vector3D m_GridNorm;
        private Point3D m_GridCenter;
        private Point3D m_GridlengthPos;
        private int m_GridLength;

        private PlotModel m_chart;
        private int m_CNVThreshold;
        private CommandViewModel m_UpdateThreshold;
        private CommandViewModel m_ResetThreshold;
        private CommandViewModel m_BackToTable;

        /// <summary> Don't use this it's just to make layout work well
        /// 
        /// </summary>
        public CNVChartViewModel(bool TEST)
        {
            
        }

        /// <summary> Don't use this it's just to make layout work well
        /// 
        /// </summary>
        public CNVChartViewModel()
        {
            const int X = 42;
            GridLength = 25;
            GridPos = new Vector3D(0.0, 0.0, 10.0);
            GridNorm = new Vector3D(1.0, 0.0, 1.0);
            GridCenter = new Point3D(3.7, 0.0, 7.0);
            GridLengthPos = new Point3D(-9.0, 0.0, 0.0);
          
            var material = MaterialHelper.CreateMaterial(Colors.Yellow);
            Model3DGroup boxs = new Model3DGroup();

            // These are fixed sample heights used only to lay out the design-time model. X must
            // equal the number of entries.
            double[] numbers = new double[X] { 10, 30, 49, 45, 60, 12, 26, 55, 47, 21, 12, 35, 18, 20, 36, 10, 22, 37, 45, 59,
                                                12, 20, 41, 42, 23, 37, 45, 18, 10, 30, 65, 42, 15, 31, 13 ,40, 23, 27, 29, 18, 34, 36 };
            int min = 0;
            int max = Convert.ToInt32(numbers[0]);
            int Height = 0;
            // The scan starts at index 1 with max seeded from index 0. Height is set only when a
            // later value is larger, so it stays 0 if the first value is the largest.
            for (int i = 1; i < X; i++)
            {
                if(numbers[i] >max)
                {
                    max = Convert.ToInt32(numbers[i]);//get the largest number in the set and use that as the max value
                    Height = Convert.ToInt32(numbers[i]);
                }
            }
            // These are the half, quarter and three-quarter marks of max. With max 65 they are 32,
            // 16 and 48, using integer division.
            int[] UnitLabels = new int[3] { (min + max) / 2, (min + max) / 4, ((min + max) / 4)*3 };//Create label values
            MeshBuilder[] builder = new MeshBuilder[X];
            MeshGeometry3D[] meshes = new MeshGeometry3D[X];
            DateTime BarChartDate = new DateTime(2013, 12, 6);
            string[] BarDate = BarChartDate.ToShortDateString().Split('/');
            // The year part is cut to its last two characters, so a date shown as 12/6/2013
            // becomes 12/6/13.
            string Date = BarDate[0] + "/" + BarDate[1] + "/" + BarDate[2].ElementAt(2).ToString() + BarDate[2].ElementAt(3).ToString();//Make the initial chart look better by naming the bars 
            var coord1 = 2;
            var coordr2 = 3;
            int count = 0;
            for (int i = 0; i < X; i++)
            {
                // Bars are drawn at a fifth of their value. The label below multiplies by 5 again
                // to show the original number.
                numbers[i] = numbers[i]/5;//lower height of bars by 5
                builder[i] = new MeshBuilder(false, false);
                // The box centre sits at half its height, so every bar rests on z = 0.
                builder[i].AddBox(new Point3D(coordr2, coord1, numbers[i]-numbers[i]/2), 1, 1, numbers[i]);//Create a bar
                meshes[i] = builder[i].ToMesh(true);
                boxs.Children.Add(new GeometryModel3D { Geometry = meshes[i], Material = getColour(numbers[i]), BackMaterial = material });

                //include lable for the bar
                GeometryModel3D textlable2 = TextCreator.CreateTextLabelModel3D((numbers[i] * 5).ToString(), getTextColour(numbers[i]), false, .7, new Point3D(coordr2, coord1, numbers[i] + 1), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));
                boxs.Children.Add(textlable2);
                // coord1 cycles through 2, 0 and -2, placing bars in three side-by-side positions.
                coord1 -= 2;
                count += 1;
                if (coord1 < -2)
                {
                    coord1 = 2;
                }
                // After every third bar a date label is added and the row steps back by 2 along
                // the other axis.
                if(count == 3)
                {
                    GeometryModel3D textlable5 = TextCreator.CreateTextLabelModel3D(Date,Brushes.Black, false, .5, new Point3D(coordr2, coord1 + 5, 0), new Vector3D(0, -2, 0), new Vector3D(1, 0, 0));
                    boxs.Children.Add(textlable5);
                    count = 0;//Label every 6 bars (3 each side)
                    coordr2 -= 2;
                }
                              
            }
            //add text
            GeometryModel3D labelmin = TextCreator.CreateTextLabelModel3D(min.ToString(),Brushes.Black, true, 1, new Point3D(5, 3, 0), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));//min label
            boxs.Children.Add(labelmin);
            // Height is divided by 5 to match the scaled bar heights, so the max label sits at the
            // top of the tallest bar.
            GeometryModel3D labelmax = TextCreator.CreateTextLabelModel3D(max.ToString(), Brushes.Black, true, 1, new Point3D(5, 3, Height / 5), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));//max label
            boxs.Children.Add(labelmax);
            GeometryModel3D labeldl = TextCreator.CreateTextLabelModel3D(UnitLabels[0].ToString(), Brushes.Black, true, 1, new Point3D(5, 3, Height / 5 / 2 + .5), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));//middle number label
            boxs.Children.Add(labeldl);
            GeometryModel3D labeldlb = TextCreator.CreateTextLabelModel3D(UnitLabels[1].ToString(), Brushes.Black, true, 1, new Point3D(5, 3, Height / 5 / 4 + .5), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));//middle number label
            boxs.Children.Add(labeldlb);
            GeometryModel3D labeldlu = TextCreator.CreateTextLabelModel3D(UnitLabels[2].ToString(), Brushes.Black, true, 1, new Point3D(5,3, ((Height / 5) / 4) * 3 + .5), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));//middle number label
            boxs.Children.Add(labeldlu);

            //Add Model to ViewModel
            this.Model = boxs;

        }
        /// <summary>
        /// Position of the X,Y,Z grid
        /// </summary>
        public Vector3D GridPos {
            get { return m_GridPos; }
            set { m_GridPos = value; }
        }
        /// <summary>
        /// Vector of X,Y,Z to rotate the axis
        /// </summary>
        public Vector3D GridNorm {
            get {return m_GridNorm;}
            set {m_GridNorm = value;}
        }
        /// <summary>
        /// Center position of X,Y,Z axis
        /// </summary>
        public Point3D GridCenter {
            get{return m_GridCenter;}
            set{m_GridCenter = value;}
        }
        /// <summary>
        /// position of the label for the length page
        /// </summary>
        public Point3D GridLengthPos {
            get {return m_GridlengthPos;}
            set {m_GridlengthPos = value;}
        }
        /// <summary>
        /// length of the grid label
        /// </summary>
        public int GridLength
        {
            get {return m_GridLength;}
            set {m_GridLength = value;}
        }
        /// <summary>
        /// Formated logger serial number to display on UI
        /// </summary>
        public string LoggerSerielDisplay { get; set; }
        /// <summary>
        /// 3D chart model
        /// </summary>
        public Model3D Model{ get; set; }
        /// <summary>
        /// 2D chart model
        /// </summary>
        public PlotModel CNVChartPlot
        {
            get { return m_chart; }
            set
            {
                m_chart = value;
                OnPropertyChanged(() => CNVChartPlot);
            }
        }
        /// <summary>
        /// Computed Width of the chart size
        /// </summary>
        public int ChartWidth { get; set; }
        /// <summary>
        /// CNV Value passed to the LCF for calculation
        /// </summary>
        public int CNVThreshold
        {
            get { return m_CNVThreshold; }
            set
            {
                m_CNVThreshold = value;
                OnPropertyChanged(() => CNVThreshold);
            }
        }
        /// <summary>
        /// Command to update the LCF values with a new CNV Threshold
        /// </summary>
        public CommandViewModel UpdateThreshold
        {
            get { return m_UpdateThreshold; }
            set
            {
                m_UpdateThreshold = value;
                OnPropertyChanged(() => UpdateThreshold);
            }
        }
        /// <summary>
        /// Command to update the LCF values back to original values
        /// </summary>
        public CommandViewModel ResetThreshold
        {
            get { return m_ResetThreshold; }
            set
            {
                m_ResetThreshold = value;
                OnPropertyChanged(() => ResetThreshold);
            }
        }
        public CommandViewModel BackToTable
        {
            get { return m_BackToTable; }
            set
            {
                m_BackToTable = value;
                OnPropertyChanged(() => BackToTable);
            }
        }
        /// <summary>
        ///  Used for View
        /// </summary>
        /// <param name="synContext">had to do this to fix funky problem with GUI updates</param>
        /// <param name="SelectedLoggerSerial">selected by user from Data view page</param>
        /// <param name="SD">start date selected by user from Data view page</param>
        /// <param name="ED">end date selected by user from Data view page</param>
        public CNVChartViewModel(SynchronizationContext synContext, string SelectedLoggerSerial, DateTime SD, DateTime ED)
        {
            m_context = synContext;
            PageHelp = new CNVChartHelpViewModel();

            LoggerSerielDisplay = Properties.Resources.sLogger + ": " + SelectedLoggerSerial + "  " + SD.ToShortDateString() + " - " + ED.ToShortDateString();
            // The serial arrives as a hexadecimal string and is parsed base 16, so "1A" becomes
            // 26. A string that is not hex throws FormatException here, before any chart is built.
            m_LoggerSerial = (Convert.ToInt64(SelectedLoggerSerial, 16));
            m_StartDate = SD;
            // One day is added so that epochs starting at any time on the chosen end day still
            // pass the "<= m_EndDate" test in the query.
            m_EndDate = ED.AddDays(1);


            Initialise3DChart();
        }

        private Task InitAsync()
        {
            // This runs Initialise3DChart on a thread-pool task instead of the calling thread.
            return Task.Factory.StartNew(Initialise3DChart);
        }
        private void Initialise3DChart()
        {
            Toast toast = new Toast();
            toast.DisplayName = Properties.Resources.sChartLoading;
            Mediator.PostMessage(MessageKeys.ShowToast, toast);

            using (MicroPhocusEntities _context = DbAdapter.GetNewAdapter())
            {
                //only get epoches for relevant dates and logger serial
                var epoches = from row in _context.Epoches
                              where row.logger_serial == m_LoggerSerial && row.start_date_time >= m_StartDate && row.start_date_time <= m_EndDate
                              select row;//get all epoch dates

                
                try
                {//parse logger table for existing CNV threshold and bring it into the viewmodel
                    // This throws if no logger has this serial (FirstOrDefault gives null) or if
                    // the logger has no custom threshold (Value on a null long?). Either case
                    // falls through to the catch.
                    CNVThreshold = _context.Loggers.Where(l => l.serial == m_LoggerSerial).FirstOrDefault().custom_threshold.Value;
                }
                catch
                {//if this fails for whatever reason grab the default value
                    // This falls back to the TH2 of the last epoch in the query, and then to 20.
                    // The box therefore always holds a number the user can submit.
                    try { CNVThreshold = epoches.AsEnumerable().Last().TH2.Value; }
                    catch { CNVThreshold = 20; } //if that doesnt even work fall back to 20 so that they can update the threshold
                }
                #region Initilize Commands
                //Update LCF values command and description
                UpdateThreshold = new CommandViewModel
                {
                    DisplayName = Properties.Resources.sUpdate,
                    Description = Properties.Resources.sUpdateTipChart,
                    Command = new RelayCommand(p =>
                    {
                        UpdateLCF();
                    })
                };
                //Reset CNV to CNV threshold 2
                ResetThreshold = new CommandViewModel
                {
                    DisplayName = Properties.Resources.sReset,
                    Description = Properties.Resources.sResetTip,
                    Command = new RelayCommand(p =>
                    {
                        ResetLCF();
                    })
                };
                BackToTable = new CommandViewModel
                {
                    DisplayName = Properties.Resources.sBackToTable,
                    Description = Properties.Resources.sBackToTableDisc,
                    Command = new RelayCommand(_ =>
                    {
                        // The existing synchronization context is passed back to the data page so
                        // that its UI updates keep using the original view thread.
                        Nav.Service.NavigateTo(new DataViewModel(m_context, ""), true);
                    })
                };
                #endregion
                //create a list of dates from the selected start and end dates
                List<DateTime> DateRange = new List<DateTime>();
                // Min and Max would throw InvalidOperationException when no epoch matches the logger
                // and date range, so an empty chart is shown instead.
                if (!epoches.Any())
                {
                    ChartWidth = 0;
                    this.CNVChartPlot = CreateChart(new List<ChartData>(), 0);
                    return;
                }
                DateTime Start = epoches.Min(f => f.start_date_time);
                DateTime End = epoches.Max(f => f.start_date_time);
                // One day is added so that the loop below includes the day of the last epoch. For
                // epochs from the 3rd at 14:00 to the 5th at 09:00, End becomes the 6th and the
                // list holds the 3rd, 4th and 5th. Each entry keeps the 14:00 time of the first
                // epoch.
                End = End.AddDays(1);
                // Days are compared as short date strings, so the time of day is ignored and the
                // loop stops exactly on End's calendar day.
                while (Start.ToShortDateString() != End.ToShortDateString())
                {
                    DateRange.Add(Start);
                    Start = Start.AddDays(1);
                }
                int max = DateRange.Count();
                List<Epoch>[] epochlist = new List<Epoch>[DateRange.Count];

                for (int i = 0; i < max; i++)
                {
                    epochlist[i] = new List<Epoch>();
                }
                //go through all the epochs and parse out the epoches with dates matching the above date range into its own list
                //this will be used to figure out the max value of that day/make bar chart
                foreach (Epoch e in epoches)
                {

                    for (int f = 0; f < max; f++)
                    {
                        // An epoch is matched to a day by its short date string and goes into the
                        // first matching list only, so no epoch is counted twice.
                        if (e.start_date_time.ToShortDateString() == DateRange.ElementAt(f).ToShortDateString())
                        {
                            epochlist[f].Add(e);
                            break;
                        }
                    }



                }
                
                // The first list always holds at least the earliest epoch, because the day range
                // starts on that epoch's day. Max over it therefore does not fail on an empty
                // list.
                int MaxCNV = Convert.ToInt32(epochlist[0].Max(d => d.cnv));//set the max cnv value as the first value(if nothing else this will prevent errors)

                List<ChartData> LCFList = new List<ChartData>();
                for (int f = 0; f < max; f++)
                {//go through all the dates
                    // Days with no epochs get no entry in LCFList, so gaps in the data produce no
                    // bar rather than a zero bar.
                    if (epochlist[f].Count() != 0)
                    {//if this date has epoches created on it (aka not empty)
                        //do the same for this date
                        int MaxCNVOfDay = Convert.ToInt32(epochlist[f].Max(d => d.cnv));
                        if (MaxCNV < MaxCNVOfDay) { MaxCNV = MaxCNVOfDay; }

                        // After this sort, FirstOrDefault is the lowest-CNV epoch. Its start time
                        // still lies on this list's day, so the bar is labelled with the right
                        // date.
                        epochlist[f] = epochlist[f].OrderBy(d => d.cnv).ToList();
                        long? MinCNV = (epochlist[f].Min(d => d.cnv));
                        DateTime Chartdate = (epochlist[f].FirstOrDefault().start_date_time);
                        long? LCFMin = epochlist[f].Min(e => e.lcf);
                        // Each bar shows the day's lowest CNV and is coloured by the day's lowest
                        // LCF. The (int) casts throw if those values are null.
                        LCFList.Add(new ChartData { DateLabel = Chartdate, value = (int)MinCNV, LCFVal = (int)LCFMin.Value });
                        //chart message for bar chart
                    }
                }
                // Each day is given 40 units of width. Below 200 the width is doubled, so 3 days
                // give 120 and then 240, while 5 days stay at 200.
                ChartWidth = LCFList.Count() * 40;
                if(ChartWidth < 200)
                {
                    ChartWidth = ChartWidth * 2;
                }
                this.CNVChartPlot = CreateChart(LCFList, MaxCNV);
            }
        }

        private void ResetLCF()
        {//on reset the table values go back to what they were initially computed as
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                Logger CurrentLogger = db.Loggers.Where(l => l.serial == m_LoggerSerial).FirstOrDefault();
                // Clearing custom_threshold means the next Initialise3DChart cannot read it. It
                // then falls back to the TH2 of the last epoch.
                CurrentLogger.custom_threshold = null;//Change the custom threshold to nothing to reset the LCF generation
                foreach (Epoch e in CurrentLogger.Epoches)
                {//generate new LCF values
                    // This uses the epoch's own TH2 as the threshold, unlike UpdateLCF, which uses
                    // CNVThreshold. Value throws if outlier_thresh or TH2 is null.
                    LCFHelper lcfHelper = new LCFHelper(e.outlier_thresh.Value, e.TH2.Value);
                    // The LCF starts at 1000, so the lowest value from any histogram replaces it.
                    // An epoch with no histograms keeps 1000, which the chart colours red through
                    // the default case.
                    long lcfvalue = 1000;

                    foreach (Histogram h in e.Histograms)
                    {
                        long tempLCF = lcfHelper.ComputeLCF(h.ListOfBins);
                        if (tempLCF < lcfvalue)
                        {
                            lcfvalue = tempLCF;
                        }
                    }
                    e.lcf = lcfvalue;
                }
                // All epochs are saved in one SaveChanges call after the loop, so nothing is
                // written unless the whole loop completes.
                db.SaveChanges();
            }
            // The chart is reloaded from the database so that the bars and threshold reflect the
            // values just saved.
            Initialise3DChart();
        }
        private void UpdateLCF()
        {
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {//update the current loggers custom threshold value
                Logger CurrentLogger = db.Loggers.Where(l => l.serial == m_LoggerSerial).FirstOrDefault();
                // The threshold is stored on the logger so that it is reloaded as CNVThreshold the
                // next time this chart opens.
                CurrentLogger.custom_threshold = CNVThreshold;
                foreach (Epoch e in CurrentLogger.Epoches)
                {
                    //generate new LCF values
                    LCFHelper lcfHelper = new LCFHelper(e.outlier_thresh.Value, CNVThreshold);
                    // This starts at 1000 for the same reason as in ResetLCF: the minimum over the
                    // epoch's histograms replaces it.
                    long lcfvalue = 1000;

                    foreach (Histogram h in e.Histograms)
                    {
                        long tempLCF = lcfHelper.ComputeLCF(h.ListOfBins);
                        if (tempLCF < lcfvalue)
                        {
                            lcfvalue = tempLCF;
                        }
                    }
                    e.lcf = lcfvalue;
                }
                db.SaveChanges();
            }

            // This rebuilds the chart from the saved values, on the same thread that ran the
            // command.
            Initialise3DChart();

        }
        /// <summary>
        /// Only exact values 0 to 3 get their own colour, because a double is compared with ==. Any
        /// other value, including fractions, gives red.
        /// </summary>
        public Material getColour(double value)
        {
            //Return a Colour based on the Input value
            Material green = MaterialHelper.CreateMaterial(Colors.Green);
            Material red = MaterialHelper.CreateMaterial(Colors.Red);
            Material blue = MaterialHelper.CreateMaterial(Colors.Blue);
            Material orange = MaterialHelper.CreateMaterial(Colors.Orange);
            Material yellow = MaterialHelper.CreateMaterial(Colors.Yellow);
            if (value == 0)
            {
                return yellow;
            }
            if (value == 1)
            {
                return blue;
            }
            if (value == 2)
            {
                return green;
            }
            if (value == 3)
            {
                return orange;
            }
            else
            {
                return red;
            }
        }
        /// <summary>
        /// Unlike getColour there is no yellow case, so 0 gives red text.
        /// </summary>
        public SolidColorBrush getTextColour(double value)
        {
            //return a Colour based on the Input value
            SolidColorBrush green = Brushes.Green;
            SolidColorBrush red = Brushes.Red;
            SolidColorBrush blue = Brushes.Blue;
            SolidColorBrush orange = Brushes.Orange;

            if (value == 1)
            {
                return blue;
            }
            if (value == 2)
            {
                return green;
            }
            if (value == 3)
            {
                return orange;
            }
            else
            {
                return red;
            }

        }
        /// <summary>
        /// This pads a list to three entries with zero-valued epochs. A list of one gets two
        /// entries and the second check then sees three. Lists of zero or of three or more are left
        /// unchanged.
        /// </summary>
        private void AddElements(ref List<Epoch> epochlist, DateTime Date)
        {
            int count = epochlist.Count();
            if (epochlist.Count() == 1)
            {
                epochlist.Add(new Epoch { lcf = 0, cnv = 0, start_date_time = Date });
                epochlist.Add(new Epoch { lcf = 0, cnv = 0, start_date_time = Date });
            }
            if (epochlist.Count() == 2)
            {
                epochlist.Add(new Epoch { lcf = 0, cnv = 0, start_date_time = Date });
            }


        }
        private PlotModel CreateChart(List<ChartData> CDL, int MaxCNVValue)
        {
            //Linear Axis,
            //Column series,having a delegate

            //Code taken from OxyPlot Column Graph
            //http://docs.oxyplot.org/en/latest/introduction/column-chart.html
            PlotModel model = new PlotModel();
           
            CategoryAxis catAxis = new CategoryAxis();
            catAxis.Angle = 90;
            catAxis.AbsoluteMinimum = -1;
            // This limit is derived from ChartWidth, so 3 days allow panning out to category 6.
            // That matches the doubled width set in Initialise3DChart.
            catAxis.AbsoluteMaximum = (ChartWidth / 40);
            catAxis.GapWidth = 0;
            catAxis.TickStyle = TickStyle.None;

            ColumnSeries columnSeries = new ColumnSeries();
            columnSeries.StrokeThickness = .5;
            columnSeries.ColumnWidth= 1;
            columnSeries.LabelFormatString = "{0}";
            columnSeries.LabelPlacement = LabelPlacement.Outside;
            columnSeries.FontWeight = 700;
            columnSeries.TextColor = OxyColors.Black;
            


            var ValueAxis = new LinearAxis()
            {
                Title = Properties.Resources.sCNV,
                AbsoluteMinimum = 0,
                MaximumPadding = .06,
                MinimumPadding = 0,
                AbsoluteMaximum = MaxCNVValue + 5,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot
            };
            //Main chart creation
            foreach (ChartData value in CDL)
            {
                // Colours follow the day's minimum LCF. Any value outside 1 to 3, including 0 and
                // 1000, gives red.
                OxyColor LCFColour;
                switch (value.LCFVal)
                {
                    case 1:
                        LCFColour = OxyColors.SteelBlue;
                        break;//lcf = 1 (good) good state
                    case 2:
                        LCFColour = OxyColors.Green;
                        break;//lcf == 2 warning state
                    case 3:
                        LCFColour = OxyColors.Orange;
                        break;
                    case 4:
                        LCFColour = OxyColors.Red;
                        break; ;//warning state
                    default:
                        LCFColour = OxyColors.Red;
                        break;//warning state
                };

                catAxis.Labels.Add((value.DateLabel).ToShortDateString());

                // The category index of -1 leaves placement to the series, so columns follow the
                // order in which labels were added to catAxis.
                columnSeries.Items.Add(new ColumnItem(value.value,-1){Color = LCFColour});
            }
            model.Axes.Add(catAxis); // add the x axis

            model.Series.Add(columnSeries);
            model.Axes.Add(ValueAxis); // add y axis

            return model;
        }
        /// <summary>
        /// This returns a as a percentage of b, so (25, 200) gives 12.5. A b of 0 gives infinity or
        /// NaN rather than an exception.
        /// </summary>
        public static double getPercentage(double a, double b)
        {
            //A_to_B% = ( A / B ) * 100%
            return (((a) / (b)) * 100);
        }
        /// <summary>
        /// This returns a percent of b, so (12.5, 200) gives 25. It is the inverse of
        /// getPercentage.
        /// </summary>
        public static double findPercentage(double a, double b)
        {
            // x = A*B/100; (A_to_B%) = a
            return (a * (b) / 100);
        }
    }
}
