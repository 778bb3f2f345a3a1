// Stand-in for MahApps.Metro (not served): the XAML namespace the views import the controls by.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
