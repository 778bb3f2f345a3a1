using GMap.NET.MapProviders;

namespace Valmebex.MicroPhocus.Presentation
{
    /// <summary>
    /// One entry of the map page's background list: the name shown and the map provider it selects.
    /// </summary>
    public class MapProviderItem
    {
        public string DisplayName { get; set; }
        public GMapProvider MapProvider { get; set; }
    }
}
