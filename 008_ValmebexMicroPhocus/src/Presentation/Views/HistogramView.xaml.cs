/*
 * Sizes the 2D chart and the 3D view from the control's panel so they fill it minus fixed margins,
 * on load and on every size change. A mouse press on the grid resets the view model's SelectedRow
 * to -1.
 */
using System;
using HelixToolkit.Wpf;
using OxyPlot.Wpf;
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para HistogramView.xaml
    /// </summary>
    public partial class HistogramView : UserControl
    {
        /// <summary>
        /// Pixel amounts subtracted from the panel size; e.g. a 600×400 panel gives AltChart 500
        /// wide and 280 high, and ThreeD 350 high.
        /// </summary>
        private const int HEIGHT2D = 120;
        private const int WIDTH2D = 100;
        private const int HEIGHT3D = 50;

        public HistogramView()
        {
            InitializeComponent();
            Loaded += HistogramView_Loaded;
            SizeChanged += HistogramView_SizeChanged;
        }

        private void HistogramView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var currentHeight = ((Panel)Content).ActualHeight;
            var currentWidth = ((Panel)Content).ActualWidth;

            // Math.Max keeps sizes from going negative when the panel is smaller than the margins.
            AltChart.Width = Math.Max(0, currentWidth - WIDTH2D);
            AltChart.Height = Math.Max(0, currentHeight - HEIGHT2D);
            ThreeD.Height = Math.Max(0, currentHeight - HEIGHT3D);
        }

        private void HistogramView_Loaded(object sender, RoutedEventArgs e)
        {
            // Same sizing as on size change, because the first layout may not raise SizeChanged
            // with the final panel size.
            var currentHeight = ((Panel)Content).ActualHeight;
            var currentWidth = ((Panel)Content).ActualWidth;

            AltChart.Width = Math.Max(0, currentWidth - WIDTH2D);
            AltChart.Height = Math.Max(0, currentHeight - HEIGHT2D);
            ThreeD.Height = Math.Max(0, currentHeight - HEIGHT3D);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) => (DataContext as HistogramViewModel).SelectedRow = -1;
    }
}
