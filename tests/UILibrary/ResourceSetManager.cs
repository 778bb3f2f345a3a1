using System.Globalization;
using System.Resources;
using Valmebex.UILibrary.Wpf;

namespace MicroPhocus.Tests.UILibrary
{
    /// <summary>
    /// The library's embedded Valmebex.UILibrary.Wpf.Resources, read without
    /// ResourceManager(name, assembly): under Mono that constructor reads the library's assembly
    /// attributes, and ThemeInfo's comes from PresentationFramework, which Mono lacks.
    /// </summary>
    internal class ResourceSetManager : ResourceManager
    {
        public static readonly ResourceSet Set = new ResourceSet(
            typeof(DialogResponse).Assembly.GetManifestResourceStream("Valmebex.UILibrary.Wpf.Resources.resources"));

        public override string GetString(string name, CultureInfo culture)
        {
            return Set.GetString(name);
        }
    }
}
