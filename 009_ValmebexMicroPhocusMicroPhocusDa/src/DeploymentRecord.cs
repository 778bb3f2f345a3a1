/*
 * Holds one deployment snapshot for a logger: the time, plus optional position, battery and
 * temperature readings. logger is a required key, and Logger1 navigates to that logger.
 */
using System;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class DeploymentRecord
    {
        public long id { get; set; }
        public System.DateTime timestamp { get; set; }
        public long logger { get; set; }
        public Nullable<float> latitude { get; set; }
        public Nullable<float> longitude { get; set; }
        public Nullable<float> battery_voltage { get; set; }
        public Nullable<float> battery_remain { get; set; }
        public Nullable<float> temperature { get; set; }
    
        public virtual Logger Logger1 { get; set; }
    }
}
