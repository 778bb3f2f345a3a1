// Stand-in for OxyPlot.Wpf's PlotView (not served). The plot is not drawn: the control holds the
// OxyPlot.Core PlotModel it is bound to and has the model update its axes and series from their
// data whenever the model is set or the plot is invalidated.
using System.Windows;
using System.Windows.Controls;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Shows a PlotModel.
    /// </summary>
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, OnModelChanged));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// Updates the model (and its data when updateData is true) and redraws.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            if (Model != null)
            {
                ((IPlotModel)Model).Update(updateData);
            }
            InvalidateVisual();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlotView)d).InvalidatePlot(true);
        }
    }
}
