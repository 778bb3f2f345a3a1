/*
 * Holds a drive-by schedule: start and end times, an interval, a days value and an optional
 * enabled flag. It also lists the configurations that use this schedule.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class DrivebyConfiguration
    {
        public DrivebyConfiguration()
        {
            Configurations = new HashSet<Configuration>();
        }
    
        public long id { get; set; }
        public System.DateTime start_time { get; set; }
        public System.DateTime end_time { get; set; }
        public long interval { get; set; }
        public long days { get; set; }
        public Nullable<bool> enabled { get; set; }
    
        public virtual ICollection<Configuration> Configurations { get; set; }
    }
}
