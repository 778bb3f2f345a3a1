using System;
using System.Collections.Generic;

namespace Valmebex.Phocus.PhocusCore.Data
{
    /// <summary>
    /// A radio survey: the strongest power heard on each frequency.
    /// </summary>
    public class LoggerSurvey
    {
        public DateTime Timestamp { get; set; }
        public Dictionary<string, int> Data { get; } = new Dictionary<string, int>();
    }
}
