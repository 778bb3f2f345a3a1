using System.Windows;

// The default styles of the library's controls are in Themes/Generic.xaml of this assembly; there
// are no per-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
