using System;
using System.Collections.Generic;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// Structure to hold all data used in the LeakSummary table.
    /// </summary>
    internal struct STableData
    {
        /// <summary>
        /// EList holds the epochs of the logger named by serial; the other fields are precomputed
        /// for display and sorting.
        /// </summary>
        public List<Valmebex.MicroPhocus.MicroPhocusDatabase.Epoch> EList;
        public string DisplayName;
        public long serial;
        public DateTime FirstDate;
        public int MinLCFSort;
        public int CNVDisplayed;
    }
}
