/*
 * Stores histogram bins as a byte blob in bins_array and exposes them as integers through
 * ListOfBins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class Histogram
    {

        public IEnumerable<int> ListOfBins
        {
            // Every four bytes become one int through DbAdapter.ByteArrayToIntArray, so an 8-byte
            // blob gives 2 bins. bins_array must be non-null when this is read.
            get { return DbAdapter.ByteArrayToIntArray(bins_array).ToList(); }
            set { 
                if ( value == null ) {
                    // Assigning null clears the blob.
                    this.bins_array = null;
                }
                else
                {
                    this.bins_array = DbAdapter.IntArrayToByteArray(value.ToArray());
                }
            }
        }

        public System.DateTime timestamp { get; set; }
        public long epoch_id { get; set; }
        public byte[] bins_array { get; set; }

        public virtual Epoch Epoch { get; set; }
    }
}
