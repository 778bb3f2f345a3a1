/*
 * Holds one batch row, an id and a description, with the loggers linked to that batch.
 */
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class BatchDetail
    {
        public BatchDetail()
        {
            // Starts empty, so loggers can be added without a null check.
            Loggers = new HashSet<Logger>();
        }
    
        public long batch_id { get; set; }
        public string description { get; set; }
    
        public virtual ICollection<Logger> Loggers { get; set; }
    }
}
