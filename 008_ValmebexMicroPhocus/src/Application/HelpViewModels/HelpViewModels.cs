/*
 * Five help view models, one each for the LCF report, CNV chart, histogram, sound and map pages.
 * Each does nothing but set its DisplayName, in its constructor, from a localized resource string,
 * so a view shows that title.
 */
using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.HelpViewModels
{
    /// <summary>
    /// The help a page sets as its PageHelp; each names the page it helps with.
    /// </summary>
    public class LCFReportHelpViewModel : ViewModel
    {
        public LCFReportHelpViewModel()
        {
            DisplayName = Properties.Resources.sLCFReportHelpTitle;
        }
    }

    public class CNVChartHelpViewModel : ViewModel
    {
        public CNVChartHelpViewModel()
        {
            DisplayName = Properties.Resources.sCNVChartHelpTitle;
        }
    }

    public class HistogramHelpViewModel : ViewModel
    {
        public HistogramHelpViewModel()
        {
            DisplayName = Properties.Resources.sHistogramHelpTitle;
        }
    }

    public class SoundHelpViewModel : ViewModel
    {
        /// <summary>
        /// Its title comes from sViewSoundHelp rather than a resource named like the others' help
        /// titles.
        /// </summary>
        public SoundHelpViewModel()
        {
            DisplayName = Properties.Resources.sViewSoundHelp;
        }
    }

    public class MapHelpViewModel : ViewModel
    {
        public MapHelpViewModel()
        {
            DisplayName = Properties.Resources.sMapHelpTitle;
        }
    }
}
