/*
 * Shows logger positions for one chosen day as pins on a GMap.NET map, and lets the user move
 * them, add new ones, filter them and open charts for them. The constructor calls Copy to load the
 * saved zoom, centre and home point from MapConfig1.txt into static fields. It then sets the date
 * picker, map language, cache and provider list, and gives any logger without coordinates a
 * position of 0,0. Map_Loaded configures the map, attaches the map event handlers and calls
 * LoadMapBasedOnSelectedDate. That method builds coloured pins from the best epoch of each logger
 * on the selected day, plus hollow deployment pins when that checkbox is ticked. Both kinds are
 * staged in the markers list before they are copied onto MainMap. Dragged pins come back through
 * HandlePinMoved and are written to epoch or deployment records, and map movement is saved through
 * SaveMapConfig.
 */
using GeneralSettings;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using OxyPlot.Wpf;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Valmebex.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using p = Valmebex.MicroPhocus.Properties;


namespace Valmebex.MicroPhocus.Presentation.Views
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    public partial class MapView : UserControl
    {
        /// <summary>
        /// Enabled at the start of each long handler and disabled at its end, always paired with
        /// this.IsEnabled so the control cannot be used while the work runs.
        /// </summary>
        private BusySpinner busySpinner = new BusySpinner();        
        /// <summary>
        /// Allocated empty in the constructor; nothing in this file fills it.
        /// </summary>
        private List<SCoordinates> CoordinateList;
        /// <summary>
        /// Allocated in the constructor and emptied by ShowDeployment_UnChecked.
        /// </summary>
        private List<SCoordinates> DeploymentList;
        /// <summary>
        /// Staging list for pins: LoadDeploymentBasedOnSelectedDate and LoadMapBasedOnSelectedDate
        /// append to it, and its contents are then copied into MainMap.Markers, which is what the
        /// map actually draws.
        /// </summary>
        private List<GMapMarker> markers = new List<GMapMarker>();
        private List<string> UnassignedLoggers;
        /// <summary>
        /// Filled in the constructor with every batch description, in alphabetical order.
        /// </summary>
        private List<string> Groups;
        /// <summary>
        /// Replaced by each ShowLoggerChart or ShowLoggerTable call with a command that posts the
        /// most recently built chart or histogram view model again.
        /// </summary>
        public RelayCommand ViewWindow;
        public CNVChartViewModel ChartVM;
        public HistogramViewModel HistoVM;
        /// <summary>
        /// Static, so every MapView shares it. It is taken from DataContext in the constructor and
        /// again in Map_Loaded, and it is null whenever DataContext is not a MapViewModel.
        /// </summary>
        public static MapViewModel vm;
        /// <summary>
        /// Zoom, last centre and home point, parsed from MapConfig1.txt by Copy and rewritten by
        /// SaveMapConfig. They are static, so every instance sees the same values.
        /// </summary>
        public static int lastZoom;
        public static double lastLat;
        public static double lastLon;
        public static double HomeLat;
        public static double HomeLon;
        /// <summary>
        /// Captured on the thread that builds the control and handed to the chart and histogram
        /// view models so they can post back to that thread.
        /// </summary>
        private SynchronizationContext m_context;
        /// <summary>
        /// Starts at MinValue so that the first position change always passes the 800 ms throttle.
        /// </summary>
        private DateTime lastPositionSave = DateTime.MinValue;
        /// <summary>
        /// Starts as null, so the first real date selection always differs from it and triggers a
        /// load.
        /// </summary>
        private DateTime? lastLoadedDate;

        /// <summary>
        /// Prepares the control before it is shown. It loads the map settings, picks the initial
        /// date, sets the map language and cache, fills the provider list and fills in missing
        /// logger coordinates. Map setup that needs the control to be loaded is left to Map_Loaded.
        /// </summary>
        public MapView()
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;
            m_context = SynchronizationContext.Current;

            // Runs before anything else so that the static zoom and position fields are filled
            // before Map_Loaded reads them.
            Copy();

            CoordinateList = new List<SCoordinates>();
            DeploymentList = new List<SCoordinates>();
            UnassignedLoggers = new List<string>();
            Groups = new List<string>();
            // Must run before any named control such as SelectedDate, comboBoxMapType or MainMap
            // is used below.
            InitializeComponent();
             

            using (var ctx = DbAdapter.GetNewAdapter())
            {
                try
                {
                    // Starts on the day of the newest epoch in the database. With no epochs the
                    // Max call throws, and the catch falls back to today.
                    SelectedDate.SelectedDate = ctx.Epoches.Max(l => l.start_date_time);
                    SelectedDate.DisplayDate = (DateTime)SelectedDate.SelectedDate;
                }
                catch
                {
                    SelectedDate.SelectedDate = DateTime.Now;
                    SelectedDate.DisplayDate = DateTime.Now;
                }

                foreach (BatchDetail batch in ctx.BatchDetails.OrderBy(l => l.description))
                {
                    Groups.Add(batch.description);
                }
            }



            // Subscribed only after the initial date has been set, so setting that date does not
            // trigger a map load during construction.
            SelectedDate.SelectedDateChanged += SelectedDate_SelectedDateChanged;

            // Get the current culture's language
            var currentCulture = CultureInfo.CurrentCulture;

            // Define a dictionary to map language codes to GMap.NET.LanguageType enum values
            var languageMap = new Dictionary<string, GMap.NET.LanguageType>
            {
                { "en", GMap.NET.LanguageType.English },
                { "da", GMap.NET.LanguageType.Danish },
                { "de", GMap.NET.LanguageType.German },
                { "el", GMap.NET.LanguageType.Greek },
                { "hu", GMap.NET.LanguageType.Hungarian },
                { "nl", GMap.NET.LanguageType.Dutch },
                { "no", GMap.NET.LanguageType.Norwegian },
                { "pl", GMap.NET.LanguageType.Polish },
                { "pt", GMap.NET.LanguageType.Portuguese },
                { "es", GMap.NET.LanguageType.Spanish },
                { "it", GMap.NET.LanguageType.Italian },
                { "fr", GMap.NET.LanguageType.French },
                { "zh", GMap.NET.LanguageType.ChineseSimplified },
                { "ja", GMap.NET.LanguageType.Japanese },
                { "vi", GMap.NET.LanguageType.Vietnamese },
                { "ar", GMap.NET.LanguageType.Arabic }
            };

            // Determine the map language based on the current culture
            string cultureLanguage = currentCulture.TwoLetterISOLanguageName.ToLower();
            // Only the two-letter language code is used. For example, "fr-FR" becomes "fr" and
            // maps to French. A language missing from the table, such as "sv", falls back to
            // English.
            GMap.NET.MapProviders.GMapProvider.Language = languageMap.TryGetValue(cultureLanguage, out var mapLanguage) ? mapLanguage : GMap.NET.LanguageType.English;




            // The Unloaded handler detaches the map handlers that Map_Loaded attaches, so a
            // control that is loaded again does not end up with doubled handlers.
            this.Unloaded += MapView_Unloaded;


            PreviousDay.Content = p.Resources.sPreviousDay;
            NextDay.Content = p.Resources.sNextDay;

            PreviousDay.ToolTip = p.Resources.sPreviousTT;
            NextDay.ToolTip = p.Resources.sNextDay;



            // Initialize the application data directory
            string appDataPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "MicroPhocus");
            // If creating the directory fails, the error is only logged and the map is still
            // pointed at that path for its cache.
            if (!Directory.Exists(appDataPath))
            {
                try
                {
                    Directory.CreateDirectory(appDataPath);
                    Log.Message("Map Cache", $"Cache directory created: {appDataPath}");
                }
                catch (Exception ex)
                {
                    Log.Message("Map Cache", $"Failed to create cache directory: {appDataPath}, Error: {ex.Message}");
                }
            }

            // Tiles are cached under the user's local application data folder, in a MicroPhocus
            // subfolder.
            MainMap.CacheLocation = appDataPath;

            // Set the cache capacity to an appropriate value
            MainMap.Manager.MemoryCacheCapacity = 60;
           


            // Each entry pairs a label shown in the combo box with a provider instance. The order
            // sets the indexes, so index 0 ("Road") is the default selection.
            MapProviderItem[] providers = new MapProviderItem[]
            {
                new MapProviderItem { DisplayName = "Road", MapProvider = BingMapProvider.Instance},
                new MapProviderItem { DisplayName = "Hybrid", MapProvider = BingHybridMapProvider.Instance },
                new MapProviderItem { DisplayName = "Satellite", MapProvider = BingSatelliteMapProvider.Instance },
                new MapProviderItem { DisplayName = "Terrain", MapProvider = GoogleTerrainMapProvider.Instance }
            };
            // SelectedIndex is set before the SelectionChanged handler below is attached, so
            // selecting the default does not run the handler. The provider actually shown at start
            // is the one Map_Loaded assigns.
            comboBoxMapType.ItemsSource = providers;
            // Set default map type
            comboBoxMapType.SelectedIndex = 0;
            comboBoxMapType.DisplayMemberPath = "DisplayName";
            // Switches the map to the provider the user picks. Any exception is written to the
            // console rather than shown to the user.
            comboBoxMapType.SelectionChanged += (sender, e) =>
            {
                try
                {
                    var selectedProvider = comboBoxMapType.SelectedItem as MapProviderItem;
                    if (selectedProvider != null)
                    {
                        MainMap.MapProvider = selectedProvider.MapProvider;
                        comboBoxMapType.SelectedItem = selectedProvider;
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            };

            var pvm = new DataViewModel();

            pvm.AddGroups();


            // Replaces the group names with a fresh list whose first entry is the sSelectText
            // placeholder. The group filters compare against that text to mean "no group chosen".
            pvm.GroupNames = new List<string>();
            pvm.GroupNames.Add(p.Resources.sSelectText);
            using (var ctx = DbAdapter.GetNewAdapter())
            {
                foreach (BatchDetail batch in ctx.BatchDetails.OrderBy(l => l.description))
                {
                    pvm.GroupNames.Add(batch.description);
                }

                // Loads every logger into memory, then keeps those with a null latitude or a null
                // longitude. Each one gets both coordinates set to 0, even when only one of them
                // was null, and is saved on its own. A failed save moves on to the next logger.
                var loggers = ctx.Loggers.ToList()
                    .Where(logger => logger.latitude == null || logger.longitude == null).ToList();
                foreach (var logger in loggers)
                {
                    try
                    {
                        logger.latitude = 0;
                        logger.longitude = 0;
                        ctx.SaveChanges();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            // Taken from DataContext here and again in Map_Loaded.
            vm = DataContext as MapViewModel;



            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Detaches the four handlers that Map_Loaded attaches and removes every pin from the map.
        /// Map_Loaded attaches the handlers again if the control is loaded again.
        /// </summary>
        private void MapView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.MainMap.MouseDoubleClick -= MainMap_MouseDoubleClick;
            this.MainMap.OnPositionChanged -= MainMap_OnCurrentPositionChanged;
            this.MainMap.OnMapTypeChanged -= MainMap_OnMapTypeChanged;
            this.MainMap.MouseRightButtonUp -= MainMap_MouseRightButtonUp;

            MainMap.Markers.Clear();
        }

        /// <summary>
        /// Makes sure the resources folder exists and writes the icon images into it. Logger.png is
        /// written every time, while the other images are written only when missing. It then
        /// creates MapConfig1.txt from the default settings if the file is absent and parses it
        /// into the static zoom and coordinate fields.
        /// </summary>
        public static void Copy()
        {
            string folderPath = LocationSettings.GetPhocusResourcesPath();
            if (!Directory.Exists(folderPath))// if it does not exist, create the directory
            {
                Directory.CreateDirectory(folderPath);
            }
            var img = Images.ValmebexLogo;
            var imgPath = folderPath + "/";
            if (!System.IO.File.Exists(imgPath + "ValmebexLogo.png"))
            {
                img.Save(imgPath + "ValmebexLogo.png", ImageFormat.Png);
            }
            var img1 = Images.Logger;
            img1.Save(imgPath + "Logger.png", ImageFormat.Png);

            var img2 = Images.HomeIcon;
            if (!System.IO.File.Exists(imgPath + "HomeIcon.png"))
            {
                img2.Save(imgPath + "HomeIcon.png", ImageFormat.Png);
            }

            var img3 = Images.Close;
            if (!System.IO.File.Exists(imgPath + "Close.png"))
            {
                img3.Save(imgPath + "Close.png", ImageFormat.Png);
            }

            var path = folderPath + "/MapConfig1.txt";
            // Commas are replaced with dots so that a default saved under a comma-decimal culture,
            // such as "51,5", becomes "51.5" and fits the comma-separated file format.
            string decimalLat = Settings.Default["DefaultLat"].ToString().Replace(',', '.');
            string decimalLon = Settings.Default["DefaultLon"].ToString().Replace(',', '.');
            // File layout is zoom,lastLat,lastLon,homeLat,homeLon. For example, defaults of 51.5
            // and -0.12 give "13,51.5,-0.12,51.5,-0.12", which is five fields with a starting zoom
            // of 13.
            String strDefault = "13," + decimalLat + "," + decimalLon + "," + decimalLat + "," + decimalLon;
            if (!System.IO.File.Exists(path))
            {
                System.IO.File.WriteAllText(path, strDefault);
            }
            string[] data = System.IO.File.ReadAllText(path).Split(',');
            // This parse lies outside the try below, so a first field that is not an integer makes
            // the exception propagate out of Copy, and out of the constructor that calls it.
            lastZoom = Convert.ToInt32(data[0]);
            try
            {
                // A normal file has five fields and takes this branch. A file with fewer than five
                // fields throws when an index is read, and the catch below handles it. A file with
                // eight or more fields skips parsing and uses the fixed fallback coordinates.
                if (data.Count() < 8)
                {
                    lastLat = Convert.ToDouble(data[1], CultureInfo.InvariantCulture.NumberFormat);
                    lastLon = Convert.ToDouble(data[2], CultureInfo.InvariantCulture.NumberFormat);
                    HomeLat = Convert.ToDouble(data[3], CultureInfo.InvariantCulture.NumberFormat);
                    HomeLon = Convert.ToDouble(data[4], CultureInfo.InvariantCulture.NumberFormat);
                }
                else
                {
                    // The same fixed coordinate pair is used for both the last centre and the home
                    // point.
                    lastLat = Convert.ToDouble("50.894937", CultureInfo.InvariantCulture.NumberFormat);
                    lastLon = Convert.ToDouble("-1.068918", CultureInfo.InvariantCulture.NumberFormat);
                    HomeLat = Convert.ToDouble("50.894937", CultureInfo.InvariantCulture.NumberFormat);
                    HomeLon = Convert.ToDouble("-1.068918", CultureInfo.InvariantCulture.NumberFormat);
                    Log.Message("ERROR LOADING MAP DEFAULTS", "DEFAULTING TO VALMEBEX UK");
                }
            }
            catch
            {
                // Any parse failure in the four coordinates falls back to the same fixed pair as
                // the branch above.
                lastLat = Convert.ToDouble("50.894937", CultureInfo.InvariantCulture.NumberFormat);
                lastLon = Convert.ToDouble("-1.068918", CultureInfo.InvariantCulture.NumberFormat);
                HomeLat = Convert.ToDouble("50.894937", CultureInfo.InvariantCulture.NumberFormat);
                HomeLon = Convert.ToDouble("-1.068918", CultureInfo.InvariantCulture.NumberFormat);
                Log.Message("ERROR LOADING MAP DEFAULTS", "DEFAULTING TO VALMEBEX UK");
            }
        }

        /// <summary>
        /// Reloads the map when the picked date changes. The comparison is of the whole DateTime
        /// value. TodayDay_Click assigns DateTime.Now, which carries a different time on each
        /// click, so every click of that button counts as a new date and reloads.
        /// </summary>
        private void SelectedDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            // Check if the selected date differs from the one last loaded by this handler
            if (SelectedDate.SelectedDate != lastLoadedDate)
            {
                lastLoadedDate = SelectedDate.SelectedDate;

                // Update the map based on the selected date
                LoadMapBasedOnSelectedDate();
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        private void NextDay_Click(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            // Refuses to step forward once one day ahead would lie after the current moment, so
            // the picker never moves into the future. Setting SelectedDate raises
            // SelectedDateChanged, and that handler does the reload.
            if (SelectedDate.SelectedDate.Value.AddDays(1) <= DateTime.Now)
            {
                SelectedDate.SelectedDate = SelectedDate.SelectedDate.Value.AddDays(1);
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        private void PreviousDay_Click(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;


            // No lower limit: each click goes one day further back and triggers a reload through
            // SelectedDateChanged.
            SelectedDate.SelectedDate = SelectedDate.SelectedDate.Value.AddDays(-1);

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        private void TodayDay_Click(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            // Jumps to the current moment; the reload happens through SelectedDateChanged.
            SelectedDate.SelectedDate = DateTime.Now;

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Adds the deployment pins for the selected date on top of the pins already shown. The
        /// staging list is cleared first so that only the newly built deployment pins are appended.
        /// </summary>
        private void ShowDeployment_Checked(object sender, EventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            // Guards the case where this event fires before MainMap has been assigned.
            if (MainMap != null)
            {
                markers.Clear();
                LoadDeploymentBasedOnSelectedDate(); 

                foreach (var deploy in markers)
                {
                    MainMap.Markers.Add(deploy);
                }
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Removes only the pins whose CustomPin reports IsDeploymentMarker and leaves the logger
        /// pins in place.
        /// </summary>
        private void ShowDeployment_UnChecked(object sender, EventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            // A local copy of the map's markers, taken so that removing pins from MainMap.Markers
            // does not change the collection being looped over. It hides the markers field inside
            // this method.
            List<GMapMarker> markers = MainMap.Markers.ToList();
            DeploymentList.Clear();

            foreach (var marker in markers)
            {
                if (marker != null)
                {
                    var customPin = marker.Shape as CustomPin;
                    if (customPin != null)
                    {
                        if (customPin.IsDeploymentMarker)
                        {
                            MainMap.Markers.Remove(marker);
                        }
                    }
                }
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Configures the map once the control is in the visual tree, then draws the pins for the
        /// selected date. Each step has its own try, so a failure in one step is logged and the
        /// later steps still run. The spinner and IsEnabled are restored at the end in every case.
        /// </summary>
        private void Map_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    busySpinner.IsEnabled = true;
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"BusySpinner Issue 505: {ex.Message}");
                }
                try
                {
                    this.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"this.IsEnabled Issue 514: {ex.Message}");
                }
                
                try
                {
                    // The zoom limits are set before the saved zoom is applied. The slider range
                    // is copied from these limits further down.
                    MainMap.MinZoom = 4;
                    MainMap.MaxZoom = 30;
                    MainMap.Zoom = lastZoom;
                    MainMap.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
                    MainMap.DragButton = MouseButton.Left;
                    MainMap.ShowCenter = true;
                    MainMap.MouseDoubleClick += MainMap_MouseDoubleClick;
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"MainMap soft settings Issue 523-529: {ex.Message}");
                }
                try
                {
                    MainMap.Manager.Mode = AccessMode.ServerAndCache;
                    MainMap.MapProvider = GMapProviders.BingMap;
                    // The saved position is applied before OnPositionChanged is attached below, so
                    // restoring it does not immediately trigger a save of the config file.
                    MainMap.Position = new PointLatLng(lastLat, lastLon);
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"MainMap hard settings Issue 539-541: {ex.Message}");
                }

                try
                {
                    // These three handlers and the double-click handler above are the ones
                    // MapView_Unloaded detaches.
                    MainMap.OnPositionChanged += MainMap_OnCurrentPositionChanged;
                    MainMap.OnMapTypeChanged += MainMap_OnMapTypeChanged;
                    MainMap.MouseRightButtonUp += MainMap_MouseRightButtonUp;
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"MainMap positional Issue 551-553: {ex.Message}");
                }
                

                try
                {
                sliderZoom.Maximum = MainMap.MaxZoom;
                sliderZoom.Minimum = MainMap.MinZoom;
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"Zoom Issue 564/565: {ex.Message}");
                }
                try
                {
                    // Shows the centre rounded to two decimals in invariant format. For example,
                    // 51.5072 is shown as "51.51", the same format Go_Click parses back.
                    textBoxLat.Text = MainMap.Position.Lat.ToString("0.00", CultureInfo.InvariantCulture);
                    textBoxLng.Text = MainMap.Position.Lng.ToString("0.00", CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"CultureInfo Issue 575/576: {ex.Message}");
                }
                try
                {
                    vm = DataContext as MapViewModel;

                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"MapViewModel Issue 593: {ex.Message}");
                }
                try
                {
                    // If vm is null this throws, and the exception is only logged.
                    vm.DeploymentReportDateTime = SelectedDate.SelectedDate.Value;
                    
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"DateTime Issue 598: {ex.Message}");
                }              
                try
                {
                    LoadMapBasedOnSelectedDate();
                }
                catch (Exception ex)
                {
                    Log.Message("Map Load", $"LoadMapBasedOnSelectedDate() Issue 609: {ex.Message}");
                }

            }
            catch (Exception ex)
            {
                Log.Message("Map Load", $"Failed to create map - Error: {ex.Message}");
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }



        /// <summary>
        /// Rebuilds every pin for the selected date. It marks the page busy, empties both the map
        /// and the staging list, fetches the filtered logger locations and adds any deployment
        /// pins. It then builds one pin per logger and copies the staged pins onto the map. Most
        /// steps are wrapped so that a failure is logged and the rest continue.
        /// </summary>
        internal void LoadMapBasedOnSelectedDate()
        {
            try {vm.SetBusyForPage(true);} catch (Exception ex) { Log.Message("Load Map Selected Date", $"vm Issue 628: {ex.Message}"); } 


            try { MainMap.Markers.Clear(); } catch (Exception ex) { Log.Message("Load Map Selected Date", $"MainMap Markers Issue 637: {ex.Message}"); }
            try {markers.Clear();} catch (Exception ex) { Log.Message("Load Map Selected Date", $"markers clear list Issue 645: {ex.Message}"); }

            // Load logger locations from the database
            List<SCoordinates> loggerLocations;
            try
            {
                loggerLocations = GetLoggerLocationsFromDatabase();
            }
            catch (Exception ex)
            {
                Log.Message("Load Map Selected Date", $"Logger locations Issue 655: {ex.Message}");
                loggerLocations = null;
            }
            

            // Deployment pins are staged before the logger pins, so they come first in the markers
            // list and on the map.
            try{LoadDeploymentBasedOnSelectedDate();} catch ( Exception ex ) { Log.Message("Load Map Selected Date", $"Load Deployment Issue 664: {ex.Message}"); }

            foreach (var location in loggerLocations)
            {
                var timestamp = location.StartDateTime;

                // Skips any location whose start time falls on a day other than the one selected,
                // checking again on top of the date filter used in the query.
                if (timestamp.Date != SelectedDate.SelectedDate.Value.Date)
                {
                    continue;
                }

                GMapMarker marker = null;
                
                try
                {
                    marker = new GMapMarker(new PointLatLng(location.Latitude, location.Longitude));
                }
                catch (Exception ex)
                {
                    Log.Message("Load Map Selected Date", $"PointLatLong Issue 680/681: {ex.Message}");
                }
                var image = new System.Windows.Controls.Image
                {
                    Width = 50,
                    Height = 40
                };
                string img = "";
                int zIndex = 0;
                try
                {
                    // The LCF level picks both the icon and the stacking order: 4 is red with
                    // ZIndex 5, 3 amber with 4, 2 green with 3 and 1 blue with 2. Any other value
                    // uses the plain icon with 1, so higher LCF pins are drawn above lower ones.
                    // Deployment pins use 0.
                    switch ((int)location.LCF)
                    {
                        case 4:
                            img = "pack://application:,,,/Resources/Logger_Red.png";
                            zIndex = 5;
                            break;
                        case 3:
                            img = "pack://application:,,,/Resources/Logger_Amber.png";
                            zIndex = 4;
                            break;
                        case 2:
                            img = "pack://application:,,,/Resources/Logger_Green.png";
                            zIndex = 3;
                            break;
                        case 1:
                            img = "pack://application:,,,/Resources/Logger_Blue.png";
                            zIndex = 2;
                            break;
                        default:
                            img = "pack://application:,,,/Resources/Logger.png";
                            zIndex = 1;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Message("Load Map Selected Date", $"ImageSource Issue 700-721: {ex.Message}");
                }
                try
                {
                    image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(img));
                    marker.ZIndex = zIndex;
                }
                catch (Exception ex)
                {
                    Log.Message("Load Map Selected Date", $"Image Source Issue 730/731: {ex.Message}");
                }
                // The pin shows its CNV value as white text centred over the icon.
                var textBlock = new System.Windows.Controls.TextBlock
                {
                    Text = location.CNV.ToString(),
                    Foreground = System.Windows.Media.Brushes.White,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

                var grid = new Grid();
                try
                {
                    grid.Children.Add(image);
                    grid.Children.Add(textBlock);
                }
                catch (Exception ex)
                {
                    Log.Message("Load Map Selected Date", $"Grid Children Issue 750/751: {ex.Message}");
                }
                
                
                // Converts the decimal serial to hex text, so "4660" becomes "1234". This parse is
                // not wrapped, so a serial that is not an integer throws out of the method.
                string hexString = int.Parse(location.Serial).ToString("X");
                try
                {
                    // The tooltip combines the hex serial and the battery percentage. This pin
                    // passes LCF and CNV with false as the last argument, while deployment pins
                    // pass nulls with true.
                    marker.Shape = new CustomPin(this, marker, $"{p.Resources.sMapSerial} {hexString}, {p.Resources.sBattery} {location.BatteryPercentage}%", hexString, location.LCF.ToString(), location.CNV.ToString() , false);
                    (marker.Shape as CustomPin).Content = grid;
                    markers.Add(marker);
                }
                catch (Exception ex)
                {
                    Log.Message("Load Map Selected Date", $"CustomPin Issue 762-767: {ex.Message}");
                }

            }

            // Pins reach the map only after all of them have been built, each added on its own so
            // that a single failure does not stop the rest.
            foreach (var marker in markers)
            {
                try { MainMap.Markers.Add(marker); } catch (Exception ex) { Log.Message("Load Map Selected Date", $"CustomPin Issue 781: {ex.Message}"); }
            }
            // Clears the busy state that was set at the start of this method.
            try{vm.SetBusyForPage(false);} catch (Exception ex) { Log.Message("Load Map Selected Date", $"vm Issue 791: {ex.Message}"); } 
        }

        /// <summary>
        /// Loads the deployment from the database based on the selected date and adds its markers to the marker list.
        /// </summary>
        internal void LoadDeploymentBasedOnSelectedDate()
        {
            // Null when the deployment checkbox is off or the query failed. The loop below only
            // runs when the box is checked.
            List<SCoordinates> loggerLocations = null; 
            try{loggerLocations = GetDeploymentLocationsFromDatabase();} catch (Exception ex) { Log.Message("Load Deployment Based on Selected Date", $"GetDeploymentLocationsFromDatabase Issue 809: {ex.Message}"); }


            try{Geocoding geocoding = new Geocoding();} catch (Exception ex) { Log.Message("Load Deployment Based on Selected Date", $"Geocoding Instantiation Issue 818: {ex.Message}"); }

            // Pins are built only while ShowHideDeployment is ticked, which is also the condition
            // under which GetDeploymentLocationsFromDatabase returns a list.
            if (ShowHideDeployment.IsChecked == true)
            {
                foreach (var location in loggerLocations)
                {
                    GMapMarker marker = null;
                    try{marker = new GMapMarker(new PointLatLng(location.Latitude, location.Longitude));
                    }catch (Exception ex) { Log.Message("Load Deployment Based on Selected Date", $"PointLatLong Issue 833/834: {ex.Message}"); }
                   
                    var image = new System.Windows.Controls.Image
                    {
                        Width = 50,
                        Height = 40
                    };
                    string img = "";
                    

                    try
                    {
                        // Every deployment pin uses the same hollow blue icon and shows no CNV
                        // text.
                        img = "pack://application:,,,/Resources/Logger_Blue_Hollow.png";
                        image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(img));
                    }
                    catch (Exception ex)
                    {
                        Log.Message("Load Deployment Based on Selected Date", $"Image Source Issue 851/852: {ex.Message}");
                    }
                    var grid = new Grid();
                    try
                    {
                        grid.Children.Add(image);
                    }
                    catch (Exception ex)
                    {
                        Log.Message("Load Deployment Based on Selected Date", $"Grid Children Issue 861: {ex.Message}");
                    }
                    
                    string hexString = "";
                    try
                    {
                        // If the serial cannot be parsed, the hex text stays empty and the pin is
                        // still built.
                        hexString = int.Parse(location.Serial).ToString("X");
                    }
                    catch (Exception ex)
                    {
                        Log.Message("Load Deployment Based on Selected Date", $"Serial to Hex Issue 871: {ex.Message}");
                    }
                    try
                    {
                        marker.Shape = new CustomPin(this, marker, $"{p.Resources.sMapSerial} {hexString}, {p.Resources.sBattery} {location.BatteryPercentage}%", hexString, null, null, true);
                        (marker.Shape as CustomPin).Content = grid;
                        // ZIndex 0 sits below every logger pin, whose lowest ZIndex is 1.
                        marker.ZIndex = 0;
                        markers.Add(marker);
                    }
                    catch (Exception ex)
                    {
                        Log.Message("Load Deployment Based on Selected Date", $"Adding Deployment Marker Issue 880-887: {ex.Message}");
                    }

                }
            }
        }
        

        private void MainMap_OnCurrentPositionChanged(PointLatLng point)
        {
            // The time of the last save is kept in lastPositionSave. Saves
            // happen at most once per 800 ms while panning.
            if ((DateTime.Now - lastPositionSave).TotalMilliseconds > 800)
            {
                // For example, events at 0 ms, 500 ms and 900 ms lead to saves at 0 ms and 900 ms
                // only.
                lastPositionSave = DateTime.Now;  
                // The current home fields are written back on every position save, and the statics are
                // reloaded from that file.
                SaveMapConfig((int)MainMap.Zoom, point.Lat, point.Lng, HomeLat, HomeLon);
            }
        }

        /// <summary>
        /// Returns one location per logger that has an epoch on the selected day. It picks that
        /// logger's best epoch, keeps it only if the logger belongs to the chosen group (or to any
        /// group when none is chosen), and drops it if its CNV lies outside the slider range.
        /// Failures are logged, and whatever was collected so far is returned.
        /// </summary>
        internal List<SCoordinates> GetLoggerLocationsFromDatabase()
        {
            List<SCoordinates> SCoordinateList = null; 
            try{SCoordinateList = new List<SCoordinates>();}catch(Exception ex){ Log.Message("LoggerFromDatabase", $"SCoordinates Issue: {ex.Message}"); }
            
            
            using (var ctx = DbAdapter.GetNewAdapter())
            {
                try
                {
                    // The window runs from midnight of the selected day up to, but not including,
                    // midnight of the next day.
                    var selectedDate = SelectedDate.SelectedDate.Value.Date;
                    var nextDay = selectedDate.AddDays(1);

                    var serials = new List<long>();
                    try
                    {
                        // Collects each distinct logger serial that has at least one epoch in that
                        // day's window.
                        serials = ctx.Epoches
                            .Where(e => e.start_date_time.Year == selectedDate.Year
                                && e.start_date_time.Month == selectedDate.Month
                                && e.start_date_time.Day == selectedDate.Day
                                && e.start_date_time >= selectedDate
                                && e.start_date_time < nextDay)
                            .Select(e => e.logger_serial)
                            .Distinct()
                            .ToList();
                    }catch( Exception ex){ Log.Message("LoggerFromDatabase", $"Serials Issue 1001: {ex.Message}"); }
                    

                    List<Logger> loggers = null;
                    // Starts with all loggers. A chosen group replaces this list with that group's
                    // loggers.
                    try{ loggers = ctx.Loggers.ToList(); } catch (Exception ex) { Log.Message("LoggerFromDatabase", $"Loggers List Issue 1018: {ex.Message}"); }
                    
                   

                        // The sSelectText placeholder, or no selection at all, means that no group
                        // filter is applied.
                        if (comboBoxGroup.SelectedValue != null && !comboBoxGroup.SelectedValue.Equals(p.Resources.sSelectText))
                        {
                            try
                            {
                                // If no batch matches the description, the list becomes null. The
                                // per-serial lookup below then throws into its catch, so that
                                // logger is not mapped.
                                List<Logger> targetLoggerList = ctx.BatchDetails.Where(g => g.description == comboBoxGroup.SelectedValue.ToString()).FirstOrDefault()?.Loggers.ToList();
                                loggers = targetLoggerList;
                                // Tells other listeners which batch is now selected. Below, -1 is
                                // sent when no group is selected.
                                Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)ctx.BatchDetails.Where(g => g.description == comboBoxGroup.SelectedValue.ToString()).FirstOrDefault().batch_id);
                            }catch(Exception ex) { Log.Message("LoggerFromDatabase", $"BatchDetails Issue 1029-1035: {ex.Message}"); }
                            
                        }
                        else
                        {
                            Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
                        }
                        foreach (var serial in serials)
                        {
                           
                            try
                            {
                                // The "best" epoch of the day is the one with the lowest CNV, with
                                // ties broken by the lowest LCF. For example, of (cnv 12, lcf 3),
                                // (cnv 12, lcf 1) and (cnv 8, lcf 4), the one with cnv 8 wins.
                                // Without it, (cnv 12, lcf 1) would win.
                                Epoch bestEpoch = ctx.Epoches
                                    .Where(e => e.logger_serial == serial
                                        && e.start_date_time.Year == selectedDate.Year
                                        && e.start_date_time.Month == selectedDate.Month
                                        && e.start_date_time.Day == selectedDate.Day
                                        && e.start_date_time >= selectedDate
                                        && e.start_date_time < nextDay)
                                    .OrderBy(e => e.cnv)
                                    .ThenBy(e => e.lcf)
                                    .FirstOrDefault();

                                if (bestEpoch != null)
                                {
                                    try
                                    {
                                        // Keeps a serial only if it is in the logger list, which
                                        // is the whole table or the chosen group, so epochs from
                                        // loggers outside the group are dropped.
                                        var loggerAdded = loggers.FirstOrDefault(l => l.serial == bestEpoch.logger_serial);
                                        if (loggerAdded != null)
                                        {
                                            try
                                            {
                                                // A missing latitude or longitude becomes 0, so such
                                                // a logger is drawn at 0,0.
                                                var data = new SCoordinates
                                                {
                                                    Serial = bestEpoch.logger_serial.ToString(),
                                                    Latitude = bestEpoch.latitude.GetValueOrDefault(),
                                                    Longitude = bestEpoch.longitude.GetValueOrDefault(),
                                                    CNV = (int)bestEpoch.cnv,
                                                    LCF = (int)bestEpoch.lcf,
                                                    SoundFilePath = bestEpoch.sound_file,
                                                    Temp = bestEpoch.temperature.ToString(),
                                                    Signal = bestEpoch.radio_sound_file,
                                                    StartDateTime = bestEpoch.start_date_time,
                                                    BatteryPercentage = bestEpoch.battery_percent_remaining.ToString()
                                                };
                                                // Both bounds are inclusive, so a logger whose CNV
                                                // equals the slider's lower or upper value is kept
                                                // on the map. With the default 0–100 range, CNV 0
                                                // and CNV 100 are both shown.
                                                if (data.CNV >= (int)SliderCNV.LowerValue && data.CNV <= (int)SliderCNV.UpperValue)
                                                {
                                                    SCoordinateList.Add(data);
                                                    
                                                }
                                                
                                            }catch( Exception ex) { Log.Message("LoggerFromDatabase", $"SCoordinates location Issue 1073: {ex.Message}"); }
                                            
                                        }
                                    }
                                    catch (Exception ex) { Log.Message("LoggerFromDatabase", $"Corresponding logger Issue 1067: {ex.Message}"); }
                                    
                                }
                            }
                            catch (Exception ex) { Log.Message("LoggerFromDatabase", $"Epoch Issue 1053: {ex.Message}"); }
                            
                        }
                    
                   
                }
                catch (Exception ex)
                {
                    Log.Message("LoggerFromDatabase", $"Method Issue: {ex.Message}");
                }
            }

            return SCoordinateList;
        }



        /// <summary>
        /// Returns the latest deployment record for each logger on or before the selected day,
        /// limited to the chosen group if there is one. It returns null when the deployment
        /// checkbox is off or a query step fails.
        /// </summary>
        private List<SCoordinates> GetDeploymentLocationsFromDatabase()
        {
            if (ShowHideDeployment.IsChecked != true)
            {
                return null;
            }

            try
            {
                using (var ctx = DbAdapter.GetNewAdapter())
                {
                    var loggersQuery = ctx.Loggers.AsQueryable();

                    try
                    {
                        if (comboBoxGroup.SelectedValue != null && comboBoxGroup.SelectedValue.ToString() != p.Resources.sSelectText)
                        {
                            var batchDetail = ctx.BatchDetails.FirstOrDefault(g => g.description == comboBoxGroup.SelectedValue.ToString());
                            if (batchDetail != null)
                            {
                                // A group that is not found leaves the query on all loggers.
                                loggersQuery = batchDetail.Loggers.AsQueryable();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Message("GetDeploymentLocationsFromDatabase", $"Filtering loggers by group Issue 1136: {ex.Message}");
                    }

                    try
                    {
                        // All deployment records of the chosen loggers are loaded into memory
                        // before the date filter is applied. For each logger, the newest record on
                        // or before the selected day wins. For example, records dated the 1st, 5th
                        // and 9th with the 6th selected yield the 5th.
                        return loggersQuery.SelectMany(logger => logger.DeploymentRecords)
                            .ToList()
                            .Where(deployment => deployment.timestamp.Date <= SelectedDate.SelectedDate.Value.Date)
                            .GroupBy(deployment => deployment.logger)
                            .Select(group => group.OrderByDescending(deployment => deployment.timestamp).First())
                            .Select(deployment => new SCoordinates
                            {
                                Serial = deployment.logger.ToString(),
                                Latitude = deployment.latitude ?? 0,
                                Longitude = deployment.longitude ?? 0,
                                Temp = deployment.temperature.ToString(),
                                StartDateTime = deployment.timestamp,
                                BatteryPercentage = deployment.battery_remain.ToString(),
                                BatteryVoltage = deployment.battery_voltage.ToString()
                            })
                            .ToList();
                    }
                    catch (Exception ex)
                    {
                        Log.Message("DeploymentLocationsFromDatabase", $"Processing deployment records Issue 1155: {ex.Message}");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message("DeploymentLocationsFromDatabase", $"Getting new adapter Issue 1030: {ex.Message}");
                return null;
            }
        }





        /// <summary>
        /// Called when a pin is dragged to a new spot. The pin's hex serial is turned back into the
        /// numeric key, so "1234" becomes 4660, before the database is updated.
        /// </summary>
        public void HandlePinMoved(object sender, CustomPin pin, PointLatLng newPosition)
        {
            int hex = int.Parse(pin.LoggerSerial, System.Globalization.NumberStyles.HexNumber);
            UpdateDatabaseWithNewPosition(newPosition, hex, pin);
        }

        

        /// <summary>
        /// For a deployment pin, every deployment record of that logger dated the selected day gets
        /// the new position; if there are none, a record is created at midnight of that day. For a
        /// logger pin, every epoch of that logger on the selected day is moved, and with no epochs
        /// nothing is written. Each record is saved on its own, and a failed save is ignored.
        /// </summary>
        private void UpdateDatabaseWithNewPosition(PointLatLng newPosition, int loggerSerial, CustomPin type)
        {
            // Find the corresponding record in the database based on the logger serial number
            if(type.IsDeploymentMarker)
            {
                using (var ctx = DbAdapter.GetNewAdapter())
                {
                    // The logger filter runs in the database, and the date comparison runs in
                    // memory after AsEnumerable.
                    var deploys = ctx.DeploymentRecords.Where(e => e.logger == loggerSerial).AsEnumerable()
                        .Where(e => e.timestamp.Date == SelectedDate.SelectedDate.Value.Date).ToList();

                    if (deploys.Any())
                    {
                        foreach (var deploy in deploys)
                        {
                            if (deploy != null)
                            {
                                try
                                {
                                    deploy.latitude = (float)newPosition.Lat;
                                    deploy.longitude = (float)newPosition.Lng;
                                    ctx.SaveChanges();
                                }
                                catch (Exception ex) { }
                            }
                        }
                    }
                    else
                    {
                        var newDeployment = new DeploymentRecord
                        {
                            logger = loggerSerial,
                            latitude = (float)newPosition.Lat,
                            longitude = (float)newPosition.Lng,
                            timestamp = SelectedDate.SelectedDate.Value.Date
                        };
                        ctx.DeploymentRecords.Add(newDeployment);
                        ctx.SaveChanges();
                    }
                }
            }
            else
            {
                using (var ctx = DbAdapter.GetNewAdapter())
                {
                    // As with deployments, the serial filter runs in the database and the date
                    // filter runs in memory.
                    var epochs = ctx.Epoches.Where(e => e.logger_serial == loggerSerial).AsEnumerable().Where(e => e.start_date_time.Date == SelectedDate.SelectedDate.Value.Date).ToList();
                    foreach (var epoch in epochs)
                    {
                        if (epoch != null)
                        {
                            // Update the latitude and longitude of the record with the new position values
                            try
                            {
                                epoch.latitude = (float)newPosition.Lat;
                                epoch.longitude = (float)newPosition.Lng;
                                ctx.SaveChanges();
                            }
                            catch (Exception ex)  { }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Centres the map on the double-clicked point and zooms in by one level.
        /// </summary>
        private void MainMap_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        var  pos = MainMap.FromLocalToLatLng((int)e.GetPosition(MainMap).X, (int)e.GetPosition(MainMap).Y);
        MainMap.Position = pos;
        MainMap.Zoom += 1;
        }

        /// <summary>
        /// With the add-logger box ticked, a right-click on empty map at zoom 14 or higher opens a
        /// dialog for adding a logger at that spot. At zoom 14 exactly, the first branch wins. A
        /// click over a pin does nothing, and below zoom 14 the user is asked to zoom in.
        /// </summary>
        public void MainMap_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (checkBoxAddLogger.IsChecked.Value)
            {
                Point mousePosition = e.GetPosition(MainMap);

                // Check if the mouse is over a marker
                bool isMouseOverMarker = IsMouseOverMarker(mousePosition);

                // Continue only if the mouse is not over a marker
                if (MainMap.Zoom >= 14 && !isMouseOverMarker)
                {
                    // Get the clicked position in latitude and longitude
                    PointLatLng clickedPosition = MainMap.FromLocalToLatLng((int)mousePosition.X, (int)mousePosition.Y);

                    // Create and open the LoggerAddView window with the clickedPosition
                    LoggerAddView loggerAddView = new LoggerAddView(this, clickedPosition);
                    // The add view is hosted in a small modal window, so the map waits until it is
                    // closed.
                    Window loggerAddViewWindow = new Window
                    {
                        Content = loggerAddView,
                        Width = 200,
                        Height = 300,
                        Title = "Logger Add View"
                    };

                    loggerAddViewWindow.ShowDialog();
                }
                // Provide feedback if the mouse is over a marker or zoom level is insufficient
                else if (MainMap.Zoom <= 14 && !isMouseOverMarker)
                {
                    MessageBox.Show("Please zoom in more to place a logger");
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any marker's shape reports that the mouse is over it.
        /// </summary>
        private bool IsMouseOverMarker(Point mousePosition)
        {
            foreach (var marker in MainMap.Markers)
            {
                // Check if the mouse is over the shape of the marker
                if (marker.Shape != null && marker.Shape.IsMouseOver)
                {
                    return true;
                }
            }
            return false;
        }
    




        private void ZoomUp_Click(object sender, RoutedEventArgs e)
        {
            // Truncates any fractional zoom before stepping up, so 13.6 becomes 14.
            MainMap.Zoom = (int)MainMap.Zoom + 1;
        }

        private void ZoomDown_Click(object sender, RoutedEventArgs e)
        {
            // Adding 0.99 before truncating means that a zoom with a fraction of 0.01 or more
            // counts as the level above it. For example, 13.6 becomes 14 and then 13, while 13.0
            // becomes 13 and then 12.
            MainMap.Zoom = ((int)(MainMap.Zoom + 0.99)) - 1;
        }

        public void ReloadMap()
        {
            MainMap.ReloadMap();
        }


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving only redraws the map tiles; nothing is written to a file here.
            ReloadMap();
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            ReloadMap();
        }

        /// <summary>
        /// Moves the map to the typed coordinates, parsed in invariant format with a dot as the
        /// decimal point. A parse failure shows the sIncorrectCoord message together with the
        /// exception text.
        /// </summary>
        private void Go_Click(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;

            try
            {
                if (textBoxLat.Text != null && textBoxLng.Text != null)
                {
                    double lat = double.Parse(textBoxLat.Text, CultureInfo.InvariantCulture);
                    double lng = double.Parse(textBoxLng.Text, CultureInfo.InvariantCulture);
                    MainMap.Position = new PointLatLng(lat, lng);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(p.Resources.sIncorrectCoord + " " + ex.Message);
            }

            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Keeps the zoom slider's range matched to the map's zoom limits whenever the provider
        /// changes.
        /// </summary>
        private void MainMap_OnMapTypeChanged(GMapProvider type)
        {
            sliderZoom.Minimum = MainMap.MinZoom;
            sliderZoom.Maximum = MainMap.MaxZoom;
        }

        /// <summary>
        /// Reloads the pins with the current filters and jumps to the first pin that has a real
        /// position, zooming in to at least 14 when the map is further out.
        /// </summary>
        public void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            this.IsEnabled = false;
            vm.SetBusyForPage(true);

            LoadMapBasedOnSelectedDate();

            // Find the first non-zero position among the markers
            if (MainMap.Markers.Count != 0)
            {
                // Because deployment pins are staged first, a deployment pin can be the one chosen
                // here.
                var globalTarget = FindNonZeroPosition(MainMap.Markers.ToList());
                if (MainMap.Zoom < 14)
                {
                    MainMap.Zoom = 14;
                }
                MainMap.Position = globalTarget;
            }
            busySpinner.IsEnabled = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Returns the position of the first marker whose latitude and longitude are both non-zero,
        /// or 0,0 when there is none. For example, markers at (0,0) and (51.5,-0.12) give
        /// (51.5,-0.12).
        /// </summary>
        private PointLatLng FindNonZeroPosition(List<GMapMarker> markers)
        {
            foreach (var marker in markers)
            {
                double lat = marker.Position.Lat;
                double lng = marker.Position.Lng;

                if (lat != 0 && lng != 0)
                {
                    return new PointLatLng(lat, lng);
                }
            }
            return new PointLatLng(0, 0);
        }

        /// <summary>
        /// Keeps the CNV range at least 10 wide while the thumbs are dragged. If the lower thumb is
        /// above 0, it is pulled down: a range of 40 to 45 becomes 35 to 45. At 0 the upper thumb
        /// is pushed up instead: 0 to 5 becomes 0 to 10.
        /// </summary>
        private void SliderCNV_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (SliderCNV.UpperValue - SliderCNV.LowerValue < 10 && SliderCNV.LowerValue != 0)
            {
                SliderCNV.LowerValue = SliderCNV.UpperValue - 10;
            }
            if (SliderCNV.UpperValue - SliderCNV.LowerValue < 10 && SliderCNV.LowerValue == 0)
            {
                SliderCNV.UpperValue = SliderCNV.LowerValue + 10;
            }
        }

        /// <summary>
        /// Index 0 is the sSelectText placeholder, so this removes the group filter. The CNV range
        /// goes back to 0 to 100 and the map is reloaded.
        /// </summary>
        public void ResetFilterButton_Click(object sender, RoutedEventArgs e)
        {
            comboBoxGroup.SelectedIndex = 0;
            SliderCNV.LowerValue = 0;
            SliderCNV.UpperValue = 100;
            LoadMapBasedOnSelectedDate();
            
        }

        private void SerialButton_Click(object sender, RoutedEventArgs e)
        {
            int serialNumber;
            // The search text is read as hex, matching the serial shown on the pins, so "1A" looks
            // up logger 26.
            if (!int.TryParse(SerialSearch.Text, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out serialNumber))
            {
                System.Windows.MessageBox.Show(p.Resources.sLoggerNotFound1 + " " + SerialSearch.Text + " " + p.Resources.sLoggerNotFound2);
                return;
            }


            using (var ctx = DbAdapter.GetNewAdapter())
            {
                

                // Find the first record for this logger on the selected date
                var result = ctx.Epoches.AsEnumerable().FirstOrDefault(l => l.logger_serial == serialNumber && l.start_date_time.Date == SelectedDate.SelectedDate.Value.Date);

                // Check if the record was found
                if (result != null)
                {
                    // Get the latitude and longitude from the record
                    double latitude = result.latitude.GetValueOrDefault();
                    // A null latitude or longitude on the found epoch is taken as 0, as for the map pins.
                    double longitude = result.longitude.GetValueOrDefault();
                    MainMap.Position = new PointLatLng(latitude, longitude);
                }
                else
                {
                    System.Windows.MessageBox.Show(p.Resources.sLoggerNotFound1 + " " + SerialSearch.Text + " " +p.Resources.sLoggerNotFound2);
                }
            }

        }

        /// <summary>
        /// Turns dragging on for every pin currently on the map.
        /// </summary>
        private void checkBoxDragLogger_Checked(object sender, RoutedEventArgs e)
        {
            foreach (GMapMarker marker in MainMap.Markers)
            {
                if (marker.Shape is CustomPin pin)
                {
                    pin.CanDrag = true;
                }
            }
        }

        /// <summary>
        /// Turns dragging off for every pin currently on the map.
        /// </summary>
        private void checkBoxDragLogger_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (GMapMarker marker in MainMap.Markers)
            {
                if (marker.Shape is CustomPin pin)
                {
                    pin.CanDrag = false;
                }
            }
        }

        /// <summary>
        /// Raises the zoom to 14, the level at which MainMap_MouseRightButtonUp allows a logger to
        /// be placed.
        /// </summary>
        private void checkBoxAddLogger_Checked(object sender, RoutedEventArgs e)
        {
            if(MainMap.Zoom < 14)
            {
                MainMap.Zoom = 14;
            }
        }

        /// <summary>
        /// Writes zoom, centre and home point to MapConfig1.txt, creating it from the defaults
        /// first if it is missing. It then reads the file back into the static fields. Invariant
        /// formatting keeps dots as the decimal point, so the parse in Copy still works. For
        /// example, (15, 51.5, -0.12, 51.5, -0.12) is written as "15,51.5,-0.12,51.5,-0.12".
        /// </summary>
        public void SaveMapConfig(int zoom, double lat, double lon, double homeLat, double homeLon)
        {
            var path = System.IO.Path.Combine(LocationSettings.GetPhocusResourcesPath(), "MapConfig1.txt");
            if (!System.IO.File.Exists(path))
            {
                string decimalLat = Settings.Default["DefaultLat"].ToString().Replace(',', '.');
                string decimalLon = Settings.Default["DefaultLon"].ToString().Replace(',', '.');
                String strDefault = "13," + decimalLat + "," + decimalLon + "," + decimalLat + "," + decimalLon;
                System.IO.File.WriteAllText(path, strDefault);
            }
            string[] data = System.IO.File.ReadAllText(path).Split(',');
            string newContent = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", zoom, lat, lon, homeLat, homeLon);
            System.IO.File.WriteAllText(path, newContent);

            String[] array = System.IO.File.ReadAllText(path).Split(',');

            lastZoom = Convert.ToInt32(array[0]);
            lastLat = Convert.ToDouble(array[1], CultureInfo.InvariantCulture.NumberFormat);
            lastLon = Convert.ToDouble(array[2], CultureInfo.InvariantCulture.NumberFormat);
            HomeLat = Convert.ToDouble(array[3], CultureInfo.InvariantCulture.NumberFormat);
            HomeLon = Convert.ToDouble(array[4], CultureInfo.InvariantCulture.NumberFormat);
        }



        /// <summary>
        /// Opens a CNV chart that spans the logger's first to last epoch. The hex serial is turned
        /// into the database key, and the chart view model is posted to whatever shows chart
        /// windows. Any failure, such as a serial that is not found, returns silently.
        /// </summary>
        public void ShowLoggerChart(string loggerSerial)
        {
            using (var ctx = DbAdapter.GetNewAdapter())
            {
                try
                {
                    int value = int.Parse(loggerSerial, System.Globalization.NumberStyles.HexNumber);
                    var logger = ctx.Loggers.Find((long)value);

                    
                    ChartVM = new CNVChartViewModel(m_context, logger.SerialTitle, ctx.Epoches.Where(e => e.logger_serial == logger.serial).Min(e => e.start_date_time), ctx.Epoches.Where(e => e.logger_serial == logger.serial).Max(e => e.start_date_time));
                    Mediator.PostMessage(MessageKeys.DisplayChartWindow, ChartVM);
                    ViewWindow = new RelayCommand((p) =>
                    {
                        Mediator.PostMessage(MessageKeys.DisplayChartWindow, ChartVM);
                    });

                }
                catch (Exception ex)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Opens a histogram of the logger for the selected date, or shows a message when the
        /// serial is not found. ViewWindow is replaced either way and posts whatever HistoVM held
        /// last. Exceptions are shown to the user.
        /// </summary>
        public void ShowLoggerTable(string loggerSerial)
        {
            using (var ctx = DbAdapter.GetNewAdapter())
            {
                try
                {
                    int value = int.Parse(loggerSerial, System.Globalization.NumberStyles.HexNumber);
                    var logger = ctx.Loggers.Find((long)value);
                    if (logger != null)
                    {

                        HistoVM = new HistogramViewModel(m_context, logger.SerialTitle, SelectedDate.SelectedDate.Value);
                        Mediator.PostMessage(MessageKeys.DisplayHistoWindow, HistoVM);
                    }
                    else
                    {
                        MessageBox.Show("Logger with serial " + loggerSerial + " not found.");
                    }
                    
                    ViewWindow = new RelayCommand((p) =>
                    {
                        Mediator.PostMessage(MessageKeys.DisplayHistoWindow, HistoVM);
                    });

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Marks the hovered map button with a 5-pixel yellow bottom border.
        /// </summary>
        private void MapButtonEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Button b = sender as System.Windows.Controls.Button;
            if (b != null)
            {
                b.BorderThickness = new Thickness(0, 0, 0, 5);
                b.BorderBrush = Brushes.Yellow;
            }
        }

    }
}
