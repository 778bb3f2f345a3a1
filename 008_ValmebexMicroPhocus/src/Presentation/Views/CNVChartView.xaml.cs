/*
 * Scrolls the chart's scroll viewer to its right end once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para CNVChartView.xaml
    /// </summary>
    public partial class CNVChartView : UserControl
    {
        public CNVChartView()
        {
            InitializeComponent();
            // The scroll happens on Loaded rather than here, because the scroll viewer has no
            // laid-out content width before layout runs.
            Loaded += CNVChartView_Loaded;
        }

        private void CNVChartView_Loaded(object sender, RoutedEventArgs e)
        {
            TempSV.ScrollToRightEnd();
        }
    }
}
