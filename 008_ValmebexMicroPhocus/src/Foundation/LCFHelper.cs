using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Common.Phocus.Utilities
{
    /// <summary>
    /// Grades an epoch's noise histogram (seconds spent at each level, bin i being i dB) into the
    /// LCF levels 1 to 4 of LCFLevelEnum. The loudest outlier-threshold percent of the seconds are
    /// set aside as passing noise; of the seconds left, the share at or above the CNV threshold
    /// gives the level: under a quarter 1, under a half 2, under three quarters 3, else 4.
    /// </summary>
    public class LCFHelper
    {
        private readonly int m_OutlierThreshold;
        private readonly int m_CNVThreshold;

        /// <param name="outlierThreshold">Percent of the seconds, loudest first, left out.</param>
        /// <param name="cnvThreshold">Level in dB that counts as leak noise.</param>
        public LCFHelper(int outlierThreshold, int cnvThreshold)
        {
            m_OutlierThreshold = outlierThreshold;
            m_CNVThreshold = cnvThreshold;
        }

        /// <summary>
        /// A histogram with no seconds left after the outliers grades 1.
        /// </summary>
        public int ComputeLCF(IEnumerable<int> bins)
        {
            int[] seconds = bins.ToArray();
            long total = seconds.Sum(b => (long)b);
            long outliers = total * m_OutlierThreshold / 100;
            long kept = total - outliers;
            if (kept <= 0)
            {
                return 1;
            }

            long above = 0;
            for (int level = seconds.Length - 1; level >= 0; level--)
            {
                long count = seconds[level];
                long dropped = Math.Min(count, outliers);
                outliers -= dropped;
                if (level >= m_CNVThreshold)
                {
                    above += count - dropped;
                }
            }
            return (int)Math.Min(4, above * 4 / kept + 1);
        }
    }
}
