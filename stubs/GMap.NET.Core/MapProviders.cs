// Stand-in for GMap.NET's map providers (GMap.NET core library, not served): each provider is a
// named map type; no tiles are downloaded.
namespace GMap.NET.MapProviders
{
    /// <summary>
    /// A kind of map background.
    /// </summary>
    public abstract class GMapProvider
    {
        /// <summary>
        /// Language of the map labels, shared by all providers.
        /// </summary>
        public static LanguageType Language = LanguageType.English;

        protected GMapProvider(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class BingMapProvider : GMapProvider
    {
        public static readonly BingMapProvider Instance = new BingMapProvider();

        private BingMapProvider() : base("BingMap") { }
    }

    public class BingHybridMapProvider : GMapProvider
    {
        public static readonly BingHybridMapProvider Instance = new BingHybridMapProvider();

        private BingHybridMapProvider() : base("BingHybridMap") { }
    }

    public class BingSatelliteMapProvider : GMapProvider
    {
        public static readonly BingSatelliteMapProvider Instance = new BingSatelliteMapProvider();

        private BingSatelliteMapProvider() : base("BingSatelliteMap") { }
    }

    public class GoogleTerrainMapProvider : GMapProvider
    {
        public static readonly GoogleTerrainMapProvider Instance = new GoogleTerrainMapProvider();

        private GoogleTerrainMapProvider() : base("GoogleTerrainMap") { }
    }

    /// <summary>
    /// The providers by name.
    /// </summary>
    public static class GMapProviders
    {
        public static readonly BingMapProvider BingMap = BingMapProvider.Instance;
    }
}
