/*
 * Builds the information card for one map marker and shows it in a popup at the mouse.
 * Construction loads the logger's data for the MapView's selected date. Normal markers take the
 * epoch with the lowest cnv, then the lowest lcf. Deployment markers take the earliest deployment
 * record of that day. The location is then reverse-geocoded into an address. Two static fields,
 * the last marker shown and the currently open popup, let a new card close the previous one. The
 * card also plays the logger's audio through a MediaElement, with a 100 ms timer moving a slider
 * and the isTimerUpdate flag keeping those moves from seeking.
 */
using GMap.NET;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Data.Entity;
using NAudio.Wave;
using WPFSoundVisualizationLib;
using ToggleSwitch;
using System.Globalization;
using System.Media;


namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Interaction logic for LoggerInfo.xaml
    /// </summary>
    public partial class LoggerInfo : UserControl
    {
        public MapView mapView { get; set; }
        /// <summary>
        /// The popup hosting this control, created in ShowLoggerInfo with this control as its
        /// child.
        /// </summary>
        Popup popup;
        System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// True only while Timer_Tick assigns the slider value, so TimelineSlider_ValueChanged can
        /// tell timer moves from user drags.
        /// </summary>
        private bool isTimerUpdate;
        /// <summary>
        /// Static and shared by every marker card; ShowLoggerInfo uses it to close the previous
        /// card's popup before opening a new one.
        /// </summary>
        internal static LoggerInfo lastRightClickedMarker;

        CustomPin customPin;
        private PointLatLng location;
        /// <summary>
        /// Static, so at most one popup is tracked at a time across all cards; CloseCurrentPopup
        /// closes whichever one this holds.
        /// </summary>
        private static Popup currentlyOpenPopup;

        public List<string> GroupNames { get; set; }

        public string LoggerSerial { get; set; }
        public string LoggerLCF { get; set; }
        public string LoggerCNV { get; set; }
        public string LoggerAddress { get; set; }
        public string LoggerAudio { get; set; }
        public string LoggerDate { get; set; }
        public string LoggerBattery { get; set; }
        public string LoggerTemp { get; set; }
        public string LoggerSignal { get; set; }
        public string LoggerNetwork { get; set; }
        public string LoggerTimeZone { get; set; }
        SoundPlayer soundPlayer;






        public LoggerInfo(string LoggerSerial, MapView mapView, CustomPin customPin)
        {
            InitializeComponent();
            this.mapView = mapView;
            this.LoggerSerial = LoggerSerial;
            this.DataContext = this;
            this.customPin = customPin;

            Geocoding geocoding = new Geocoding();

            // ShowLoggerInfo reads customPin and mapView, so both must be assigned before this
            // call.
            ShowLoggerInfo();
            InitializeTimer();
            SetupMediaElementEvents();
        }

        private void InitializeTimer()
        {
            timer = new System.Windows.Threading.DispatcherTimer();
            // The timer is only created here; it starts in MediaElement_MediaOpened once the
            // media's length is known.
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += Timer_Tick;
        }

        private void SetupMediaElementEvents()
        {
            mediaElement.MediaOpened += MediaElement_MediaOpened;
        }
        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Without a known duration the slider has no range, so nothing is set up. For a 95.5 s
            // clip the maximum becomes 95.5 and the label reads "01:35".
            if (mediaElement.NaturalDuration.HasTimeSpan)
            {
                double totalSeconds = mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
                timelineSlider.Maximum = totalSeconds;
                // mm\:ss prints only the minutes component (0–59), so clips of an hour or more
                // drop the hours.
                totalDurationTextBlock.Text = string.Format("{0:mm\\:ss}", mediaElement.NaturalDuration.TimeSpan);

                // Set the UnloadedBehavior to Manual to keep the MediaElement active
                mediaElement.UnloadedBehavior = MediaState.Manual;

                timer.Start();
            }
        }
        /// <summary>
        /// Runs every 100 ms and moves the slider to the play position. Setting the slider value
        /// also fires TimelineSlider_ValueChanged, which does not write that position back to the player.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (mediaElement.NaturalDuration.HasTimeSpan)
            {
                double elapsedSeconds = mediaElement.Position.TotalSeconds;
                double totalSeconds = mediaElement.NaturalDuration.TimeSpan.TotalSeconds;

                // The slider raises ValueChanged synchronously inside the assignment, so the flag
                // must be set before and cleared after it.
                isTimerUpdate = true;
                timelineSlider.Value = elapsedSeconds;
                isTimerUpdate = false;
                currentTimeTextBlock.Text = string.Format("{0:mm\\:ss}", mediaElement.Position);
            }
        }

        private void AudioPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Stop and reset the MediaElement before playing again
            mediaElement.Stop();
            // Rewinding after Stop makes each press of Play start the clip from the beginning.
            mediaElement.Position = TimeSpan.Zero;
            mediaElement.Play();
        }



        private void AudioStopButton_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Stop();
        }

        /// <summary>
        /// Fires for user drags and for timer updates alike; timer updates are ignored, and so is
        /// everything until the media has a known duration.
        /// </summary>
        private void TimelineSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A drag to slider value 42 seeks the player to 00:00:42.
            if (!isTimerUpdate && mediaElement.NaturalDuration.HasTimeSpan)
            {
                TimeSpan newPosition = TimeSpan.FromSeconds(e.NewValue);
                mediaElement.Position = newPosition;
            }
        }

        private void OpenHistogram_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons do nothing until a map and a serial are present.
            if (mapView != null && !string.IsNullOrEmpty(LoggerSerial))
            {
                mapView.ShowLoggerTable(LoggerSerial);
            }
        }

        private void OpenChart_Click(object sender, RoutedEventArgs e)
        {
            if (mapView != null && !string.IsNullOrEmpty(LoggerSerial))
            {
                mapView.ShowLoggerChart(LoggerSerial);
            }
        }
        public void ClosePopup()
        {
            // Closes the popup only when this control is directly its child, which is how
            // ShowLoggerInfo hosts it.
            Popup parentPopup = this.Parent as Popup;
            if (parentPopup != null)
            {
                parentPopup.IsOpen = false;
            }
        }


        internal void ShowLoggerInfo()
        {
            // Close the popup for the previously right-clicked marker
            if (lastRightClickedMarker != null && lastRightClickedMarker != this)
            {
                // CloseCurrentPopup acts on the static popup, so this closes whatever card is
                // open, not only the previous marker's.
                lastRightClickedMarker.CloseCurrentPopup();
            }

            lastRightClickedMarker = this;
            Geocoding geocoding = new Geocoding();

            try
            {
                using (var context = DbAdapter.GetNewAdapter())
                {
                    if (customPin.IsDeploymentMarker == false)
                    {
                        // LoggerSerial is hex text, e.g. "1A2B" → 6699.
                        int serial = int.Parse(LoggerSerial, NumberStyles.HexNumber);

                        // The serial filter and ordering run in the database. The date window
                        // [selected midnight, next midnight) is applied in memory after the first
                        // ToList.
                        List<Epoch> epochs = context.Epoches
    .Where(p => p.logger_serial == serial)
    .OrderByDescending(e => e.start_date_time)
    .ToList() // Fetch the data first
    .Where(p => p.start_date_time.Date >= mapView.SelectedDate.SelectedDate.Value.Date &&
                p.start_date_time.Date < mapView.SelectedDate.SelectedDate.Value.Date.AddDays(1))
    .ToList();



                        if (epochs.Any())
                        {
                            // Lowest cnv wins, and ties go to the lowest lcf, e.g. cnv 1/lcf 3
                            // beats cnv 2/lcf 0.
                            var epoch = epochs.OrderBy(e => e.cnv).ThenBy(e => e.lcf).First();

                            if (epoch != null)
                            {
                                // Latitude and longitude are nullable, so a missing value throws
                                // here; the catch below shows its message and the popup still
                                // opens.
                                location = new PointLatLng((double)epoch.latitude, (double)epoch.longitude);
                                LoggerLCF = epoch.lcf.ToString() ?? "N/A";
                                LoggerCNV = epoch.cnv.ToString() ?? "N/A";
                                LoggerAudio = epoch.sound_file ?? "N/A";
                                LoggerDate = epoch.start_date_time.ToString();
                                LoggerBattery = epoch.battery_percent_remaining.ToString();
                                LoggerTemp = epoch.temperature.ToString();

                                SetAddress(geocoding);
                            }
                        }
                    }
                    else
                    {

                        int serial = int.Parse(LoggerSerial, NumberStyles.HexNumber);

                        DateTime selectedDate = mapView.SelectedDate.SelectedDate.Value.Date;

                        // The deployment record chosen is the earliest one timestamped within the
                        // selected day.
                        DateTime nextDay = selectedDate.AddDays(1);

                        // Query for deployment markers for the selected date
                        DeploymentRecord deploymentRecord = context.DeploymentRecords
                                                                       .Where(p => p.logger == serial &&
                                                                                   p.timestamp >= selectedDate &&
                                                                                   p.timestamp < nextDay)
                                                                       .OrderBy(p => p.timestamp)
                                                                       .FirstOrDefault();
                        // With no matching record the Logger properties stay null and location
                        // keeps its default value.
                        if (deploymentRecord != null)
                        {
                            location = new PointLatLng((double)deploymentRecord.latitude, (double)deploymentRecord.longitude);
                            LoggerDate = deploymentRecord.timestamp.ToString();
                            LoggerBattery = deploymentRecord.battery_remain.ToString();
                            LoggerTemp = deploymentRecord.temperature.ToString();

                            SetAddress(geocoding);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the lookup or in geocoding are shown to the user, and the card is
                // still built with whatever was filled in.
                MessageBox.Show(ex.Message);
            }

            try
            {
                // Deployment markers never set LoggerAudio, so their audio controls are always
                // collapsed.
                if (LoggerAudio == "N/A" || LoggerAudio == null)
                {
                    AudioStack.Visibility = Visibility.Collapsed;
                }
                else
                {
                    soundPlayer = new SoundPlayer(LoggerAudio);
                }

                // Both values stay null on the deployment path or when no epoch was found for the
                // date, so the lcf and cnv rows are hidden.
                if (LoggerLCF == null && LoggerCNV == null)
                {
                    lcf.Visibility = Visibility.Collapsed;
                    cnv.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
            this.Background = (SolidColorBrush)this.FindResource("BackgroundBrush"); ;
            this.DataContext = this;

            // Popup setup for individual marker
            popup = new Popup
            {
                Child = this,
                Placement = PlacementMode.Mouse,
                StaysOpen = true
            };

            // StaysOpen keeps the popup open through outside clicks, so the handlers below close
            // it when the window deactivates, the map loses focus or the map is left-clicked. Each
            // call adds new handlers, and each one closes the shared current popup.
            Window mainWindow = Window.GetWindow(mapView);
            if (mainWindow != null)
            {
                popup.PlacementTarget = mainWindow.Content as UIElement;

                mainWindow.Deactivated += (object sender, EventArgs args) =>
                {
                    CloseCurrentPopup();
                };
            }

            mapView.LostFocus += (object sender, RoutedEventArgs args) =>
            {
                CloseCurrentPopup();
            };

            mapView.MouseLeftButtonDown += (object sender, MouseButtonEventArgs args) =>
            {
                CloseCurrentPopup();
            };

            // The popup is recorded before it opens so that the next card or close handler can
            // find it.
            currentlyOpenPopup = popup;

            popup.IsOpen = true;
        }
        /// <summary>
        /// Closes and forgets the shared popup; a second call finds null and does nothing.
        /// </summary>
        public void CloseCurrentPopup()
        {
            if (currentlyOpenPopup != null)
            {
                currentlyOpenPopup.IsOpen = false;
                currentlyOpenPopup = null;
            }
           
        }


        /// <summary>
        /// Uses the location field, so it must run only after that field is set from the epoch or
        /// deployment record.
        /// </summary>
        private void SetAddress(Geocoding geocoding)
        {
            this.LoggerAddress = geocoding.ReverseGeocode(location.Lat, location.Lng);
        }



    }
}
