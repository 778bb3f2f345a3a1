using System.Windows;

// The program's own templated controls (Presentation/Controls: Switch, Revealer) take their
// default styles from Themes/Generic.xaml in this assembly; there are no per-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
