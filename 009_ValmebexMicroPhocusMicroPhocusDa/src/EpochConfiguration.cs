/*
 * Plain record of an epoch configuration with an id, an optional start time and threshold,
 * config_guid and a related Configuration.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public class EpochConfiguration
    {
        public Int64 id { get; set; }
        public DateTime? start_time { get; set; }
        public Int64 config_guid { get; set; }

        public Int32? Threshold { get; set; }


        public virtual Configuration Configuration { get; set; }
    }
}
