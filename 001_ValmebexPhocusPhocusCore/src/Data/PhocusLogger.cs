using System;
using System.Collections.Generic;

namespace Valmebex.Phocus.PhocusCore.Data
{
    /// <summary>
    /// A logger as one module record describes it, with its epochs keyed by start time.
    /// </summary>
    public class PhocusLogger
    {
        /// <summary>
        /// Product codes, as PRODUCT reports them, and the logger type each stands for.
        /// </summary>
        public static readonly Dictionary<string, LoggerType> CONFIGS = new Dictionary<string, LoggerType>(StringComparer.OrdinalIgnoreCase)
        {
            { "0x0201", LoggerType.Phocus3M },
            { "0x0202", LoggerType.Phocus3M },
            { "0x0203", LoggerType.Phocus3M },
            { "0x0204", LoggerType.Phocus3M },
            { "0x0205", LoggerType.Phocus3M },
            { "0x0206", LoggerType.Phocus3M },
        };

        public int Serial { get; set; }
        public RecContent RecType { get; set; }
        public DateTime RecTimestamp { get; set; }
        public LoggerType Type { get; set; }
        public bool IsCommissioned { get; set; }
        public EpochLogType EpochType { get; set; }
        public Valmebex.Data.Location Location { get; set; }
        public float BatteryVoltage { get; set; }
        public float BatteryRemain { get; set; }
        public float Temperature { get; set; }
        public LoggerSurvey Survey { get; set; }
        public Dictionary<DateTime, LogEpoch> Epochs { get; } = new Dictionary<DateTime, LogEpoch>();
        public List<LogModem> LogModems { get; } = new List<LogModem>();
    }
}
