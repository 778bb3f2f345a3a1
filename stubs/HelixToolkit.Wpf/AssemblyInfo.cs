// Stand-in for HelixToolkit.Wpf (not served): the XAML namespace the views import the viewport by.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]
