/*
 * Holds a timestamped text note; logger_serial is nullable, so a note may have no logger.
 */
using System;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class Comment
    {
        public long id { get; set; }
        public Nullable<long> logger_serial { get; set; }
        public System.DateTime timestamp { get; set; }
        public string comment_text { get; set; }
    
        public virtual Logger Logger { get; set; }
    }
}
