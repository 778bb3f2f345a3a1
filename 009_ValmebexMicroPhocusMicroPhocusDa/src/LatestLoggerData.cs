/*
 * Holds the latest readings for one logger serial: coulomb count, battery percent, latest_lcf,
 * latest_cnv and latitude/longitude, each of them nullable.
 */
namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public class LatestLoggerData
    {
        public long logger_serial { get; set; }
        public long? latest_coulomb_count { get; set; }
        public float? latest_battery_percent_remaining { get; set; }

        public long? latest_lcf { get; set; }
        public long? latest_cnv { get; set; }
        public float? latest_latitude { get; set; }
        public float? latest_longitude { get; set; }
    }
}
