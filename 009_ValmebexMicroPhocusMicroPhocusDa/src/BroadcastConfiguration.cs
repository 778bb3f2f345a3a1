/*
 * Holds one row of broadcast settings: host and alarm phone numbers, report time, transmission
 * length, retry and event options, an HTTP domain, path and port, and daylight-saving fields.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class BroadcastConfiguration
    {
        public BroadcastConfiguration()
        {
            // Starts empty, so configurations can be added without a null check.
            Configurations = new HashSet<Configuration>();
        }
    
        public long id { get; set; }
        public string host_phone { get; set; }
        public string alarm_phone { get; set; }
        public System.DateTime report_time { get; set; }
        public long transmission_length { get; set; }
        /// <summary>
        /// Nullable columns may be unset in a row, so check HasValue or use GetValueOrDefault
        /// before reading them.
        /// </summary>
        public Nullable<long> type { get; set; }
        public Nullable<byte> day_of_broadcast { get; set; }
        public Nullable<short> frequency { get; set; }
        public Nullable<int> retry_attempts { get; set; }
        public Nullable<int> retry_delay { get; set; }
        public Nullable<bool> onleak_event { get; set; }
        public Nullable<bool> on_diagnostic_failure_event { get; set; }
        public Nullable<int> commission_delay { get; set; }
        public string domain { get; set; }
        public string path { get; set; }
        public Nullable<int> port { get; set; }
        public Nullable<System.DateTime> first_transmission { get; set; }
        public Nullable<System.DateTime> dst_date { get; set; }
        public Nullable<int> dst_adjust { get; set; }
        public Nullable<bool> http_checked { get; set; }
        public string commission_number { get; set; }
    
        /// <summary>
        /// The configurations that use these settings. Configuration also carries broadcast_id and
        /// a BroadcastConfiguration reference.
        /// </summary>
        public virtual ICollection<Configuration> Configurations { get; set; }
    }
}
