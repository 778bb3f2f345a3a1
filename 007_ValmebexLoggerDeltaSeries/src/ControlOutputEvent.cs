/*
 * Plain record of one control output event: when it happened, the site name and a description.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public class ControlOutputEvent
    {
        public ControlOutputEvent() { }

        public DateTime Timestamp { get; set; }
        public string Sitename { get; set; }
        public string Description { get; set; }
    }
}
