using Valmebex.Common.Phocus.Utilities;
using Xunit;

namespace MicroPhocus.Tests.Reports
{
    /// <summary>
    /// The LCF grade the CNV chart's update and reset give each epoch: the share of an epoch's
    /// seconds at or above the threshold, outliers left out.
    /// </summary>
    public class LCFTests
    {
        private static int[] Histogram(params int[] levelAndSeconds)
        {
            var bins = new int[100];
            for (int i = 0; i < levelAndSeconds.Length; i += 2)
                bins[levelAndSeconds[i]] += levelAndSeconds[i + 1];
            return bins;
        }

        [Theory]
        [InlineData(20, 4)]   // 800 of 900 s at or above 20 dB
        [InlineData(30, 3)]   // 500 of 900 s
        [InlineData(40, 2)]   // 300 of 900 s
        [InlineData(50, 1)]   // none
        public void GradeFollowsTheShareAtOrAboveTheThreshold(int threshold, int lcf)
        {
            var bins = Histogram(10, 100, 25, 300, 35, 200, 45, 300);
            Assert.Equal(lcf, new LCFHelper(0, threshold).ComputeLCF(bins));
        }

        [Fact]
        public void LoudestOutlierSecondsAreLeftOutAndSilenceGradesOne()
        {
            // 300 s of passing noise at 60 dB over 600 s at 10 dB.
            var bins = Histogram(10, 600, 60, 300);
            Assert.Equal(2, new LCFHelper(0, 20).ComputeLCF(bins));
            Assert.Equal(1, new LCFHelper(34, 20).ComputeLCF(bins));
            Assert.Equal(1, new LCFHelper(0, 20).ComputeLCF(new int[100]));
        }
    }
}
