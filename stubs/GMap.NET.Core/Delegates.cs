// Stand-in for GMap.NET's map event delegates (GMap.NET core library, not served).
using GMap.NET.MapProviders;

namespace GMap.NET
{
    /// <summary>
    /// Raised with the new centre of the map.
    /// </summary>
    public delegate void PositionChanged(PointLatLng point);

    /// <summary>
    /// Raised with the new map provider.
    /// </summary>
    public delegate void MapTypeChanged(GMapProvider type);
}
