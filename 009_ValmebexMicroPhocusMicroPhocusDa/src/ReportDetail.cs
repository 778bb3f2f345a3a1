/*
 * Report record: type, comment, optional start date, required end date and its linked loggers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public class ReportDetail
    {
        public ReportDetail()
        {
            // Starts as an empty set so loggers can be added without a null check.
            Loggers = new HashSet<Logger>();
        }
        public Int64 report_id { get; set; }
        public Int64 type { get; set; }
        public string comment { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime end_date { get; set; }

        public virtual ICollection<Logger> Loggers { get; set; }
    }
}
