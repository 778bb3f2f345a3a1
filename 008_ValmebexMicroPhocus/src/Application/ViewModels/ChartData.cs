using System;
using System.Windows;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// Structure to hold dates for o.c. section chart.
    /// </summary>
    public struct ChartData
    {
        /// <summary>
        /// DateLabel gives the x position; value and LCFVal are the plotted numbers for that date.
        /// </summary>
        public DateTime DateLabel;
        public int value;
        public int LCFVal;
    }
}
