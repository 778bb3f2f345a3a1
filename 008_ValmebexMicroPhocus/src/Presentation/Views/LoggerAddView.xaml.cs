/*
 * Lets the user place a logger on the map at a clicked point for the map's selected date. On
 * construction it lists, as hex strings, every logger that has no epoch rows at all. The control
 * is its own data context, so the markup binds straight to Serials. On OK, the chosen serial is
 * parsed back from hex and checked against that logger's epochs for the date. If the check passes,
 * a new epoch holding the point's coordinates is inserted, the serial leaves the list, the MapView
 * reloads and the hosting window closes.
 */
using GMap.NET;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Interaction logic for LoggerAddView.xaml
    /// </summary>
    public partial class LoggerAddView : UserControl
    {
        public ObservableCollection<string> Serials { get; set; }
        public MapView MapView { get; set; }
       public string LoggerSerial { get; set; }
        public PointLatLng pointLatLong { get; set; }
        public LoggerAddView(MapView mapView, PointLatLng pointLatLong)
        {
            InitializeComponent();
            this.MapView = mapView;
            this.pointLatLong = pointLatLong;
            this.DataContext = this;
            Serials = new ObservableCollection<string>();
            using (var context = DbAdapter.GetNewAdapter())
            {
                // Both sets are enumerated client-side, so this filter runs in memory and walks
                // the epoch set once for each logger.
                var loggersWithoutEpochs = context.Loggers.AsEnumerable().Where(logger => !context.Epoches.AsEnumerable().Any(epoch => epoch.logger_serial == logger.serial));
                foreach (long serial in loggersWithoutEpochs.Select(logger => logger.serial).ToList())
                {
                    // "X" writes uppercase hex with no prefix, e.g. 255 → "FF". OK_Clicked parses
                    // that text back with NumberStyles.HexNumber.
                    Serials.Add(serial.ToString("X"));
                }
            }
        }

        public async void OK_Clicked(object sender, RoutedEventArgs e)
        {
            string strloggerSerial = this.sourceList.SelectedItem as string;
            if (strloggerSerial != null)
            {
                bool res = false;
                // Parses the hex back into an int, e.g. "FF" → 255. A hex value above int.MaxValue
                // throws OverflowException.
                int serial = int.Parse(strloggerSerial, System.Globalization.NumberStyles.HexNumber);
                using (var context = DbAdapter.GetNewAdapter())
                {
                    // Epochs are pulled into memory so that DateTime.Date can be compared in C#.
                    // res becomes true when this logger has an epoch on the selected date whose
                    // latitude or longitude is null. SelectedDate.Value throws if no date is
                    // selected on the map.
                    res = context.Epoches.AsEnumerable().Any(epoch =>
                    {
                        if (epoch.logger_serial == serial && (!epoch.latitude.HasValue || !epoch.longitude.HasValue))
                        {
                            return epoch.start_date_time.Date == this.MapView.SelectedDate.SelectedDate.Value.Date;
                        }
                        return false;
                    });

                    if (!res)
                    {
                        // The new epoch starts at midnight of the selected date. Its coordinates
                        // are narrowed to float, and its config, cnv, lcf and battery fields get
                        // fixed values.
                        Epoch epoch = new Epoch()
                        {
                            latitude = (float)pointLatLong.Lat,
                            longitude = (float)pointLatLong.Lng,
                            logger_serial = int.Parse(strloggerSerial, System.Globalization.NumberStyles.HexNumber),
                            id = GetNextEpochId(),
                            config_guid = 1,
                            start_date_time = this.MapView.SelectedDate.SelectedDate.Value.Date,
                            cnv = 1,
                            lcf = 0,
                            battery_percent_remaining = (float)100
                        };

                        context.Epoches.Add(epoch);
                        // The id came from GetNextEpochId, which reads the maximum in its own
                        // context before this insert.
                        context.SaveChanges();
                    }
                }

                // res is false only when an epoch was just inserted, so the list, map and window
                // are updated only after a save.
                if (!res)
                {
                    Serials.Remove(strloggerSerial);
                    this.MapView.LoadMapBasedOnSelectedDate();
                    Window.GetWindow(this).Close();
                }
                else
                {
                    MessageBox.Show("Logger already has coordinates for the selected date.");
                }
            }
            else
            {
                MessageBox.Show("Please select a logger from the list.");
            }


        }
        /// <summary>
        /// Returns the largest epoch id plus one. The nullable cast makes an empty table give 0 + 1
        /// = 1; with a maximum of 41 it returns 42.
        /// </summary>
        private int GetNextEpochId()
        {
            
            using (var context = DbAdapter.GetNewAdapter())
            {
                // Find the current maximum ID in the database
                int maxId = context.Epoches.Max(epoch => (int?)epoch.id) ?? 0;
                // Return the next ID
                return maxId + 1;
            }
        }


    }
}
