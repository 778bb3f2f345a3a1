// Stand-in for OxyPlot.Wpf (not served): the XAML namespace the views import the plot control by.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
