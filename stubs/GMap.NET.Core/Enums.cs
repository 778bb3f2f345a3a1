// Stand-in for GMap.NET's AccessMode, MouseWheelZoomType and LanguageType enums (GMap.NET core
// library, not served): only the values the program names.
namespace GMap.NET
{
    /// <summary>
    /// Where map tiles come from.
    /// </summary>
    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
        CacheOnly
    }

    /// <summary>
    /// How the mouse wheel zooms the map.
    /// </summary>
    public enum MouseWheelZoomType
    {
        MousePositionAndCenter,
        MousePositionWithoutCenter,
        ViewCenter
    }

    /// <summary>
    /// Language of the map labels.
    /// </summary>
    public enum LanguageType
    {
        English,
        Danish,
        German,
        Greek,
        Hungarian,
        Dutch,
        Norwegian,
        Polish,
        Portuguese,
        Spanish,
        Italian,
        French,
        ChineseSimplified,
        Japanese,
        Vietnamese,
        Arabic
    }
}
