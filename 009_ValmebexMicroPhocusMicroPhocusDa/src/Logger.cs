/*
 * Holds a logger row keyed by serial. It carries phone, position, screen placement, custom
 * threshold, address and type, plus its epochs, batches, reports, comments and deployment records.
 */
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class Logger
    {
        public string SerialTitle 
        {
            // Formats the serial as uppercase hex, so 255 shows as "FF".
            get { return serial.ToString("X"); }
        }


        public Logger()
        {
            // Every collection starts empty, so records can be added without null checks.
            Epoches = new HashSet<Epoch>();
            BatchDetails = new HashSet<BatchDetail>();
            ReportDetails = new HashSet<ReportDetail>();
            Comments = new HashSet<Comment>();
            DeploymentRecords = new HashSet<DeploymentRecord>();
        }
    
        public long serial { get; set; }
        public string phone { get; set; }
        public long? config_guid { get; set; }
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public int? custom_threshold { get; set; }
        public int? screen_x { get; set; }
        public int? screen_y { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Not nullable. When DbAdapter upgrades an older file, it adds this column as NOT NULL
        /// with DEFAULT (0), so existing rows read as 0.
        /// </summary>
        public int logger_type { get; set; }
    
        public virtual Configuration Configuration { get; set; }
        public virtual ICollection<Epoch> Epoches { get; set; }
        public virtual ICollection<BatchDetail> BatchDetails { get; set; }
        public virtual ICollection<ReportDetail> ReportDetails { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<DeploymentRecord> DeploymentRecords { get; set; }
    }
}
