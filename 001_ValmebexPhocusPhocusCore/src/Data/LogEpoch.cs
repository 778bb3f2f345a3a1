using System;
using System.Collections.Generic;

namespace Valmebex.Phocus.PhocusCore.Data
{
    /// <summary>
    /// One epoch read from a logger record: its results, thresholds and histograms by timestamp.
    /// </summary>
    public class LogEpoch
    {
        public DateTime StartDateTime { get; set; }
        public int LogId { get; set; }
        public EpochLogType Type { get; set; }
        public int OutlierThresh { get; set; }
        public int TH2 { get; set; }
        public int TH3 { get; set; }
        public int TH4 { get; set; }
        public int CNT2 { get; set; }
        public int CNT3 { get; set; }
        public int CNT4 { get; set; }
        public long Duration { get; set; }
        public int CNV { get; set; }
        public int LCF { get; set; }
        public EpochStatusEnum Status { get; set; }
        public float BatteryVoltage { get; set; }
        public float BatteryRemain { get; set; }
        public int CoulombCount { get; set; }
        public float Temperature { get; set; }
        public long ConfigGuid { get; set; }

        /// <summary>
        /// Where the epoch was logged; 0,0 when the record gave no position.
        /// </summary>
        public Valmebex.Data.Location Location { get; set; } = new Valmebex.Data.Location();

        public Dictionary<DateTime, List<int>> Histograms { get; } = new Dictionary<DateTime, List<int>>();
    }
}
