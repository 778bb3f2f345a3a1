// Stand-in for GMap.NET's PointLatLng (GMap.NET core library, not served): a latitude/longitude pair.
using System.Globalization;

namespace GMap.NET
{
    /// <summary>
    /// A geographic position in degrees.
    /// </summary>
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{Lat={0}, Lng={1}}}", Lat, Lng);
        }
    }
}
