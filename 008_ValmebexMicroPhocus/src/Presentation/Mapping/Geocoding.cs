using Valmebex.MicroPhocus.Presentation.Mapping;

namespace Valmebex.MicroPhocus.Presentation
{
    /// <summary>
    /// Gives the address shown for a logger's position. No address lookup service is reachable
    /// here, so the address is the position itself, as GeoLocation shows it.
    /// </summary>
    public class Geocoding
    {
        /// <summary>
        /// The address of a latitude/longitude in degrees.
        /// </summary>
        public string ReverseGeocode(double lat, double lng)
        {
            return new GeoLocation(lat, lng).ToString();
        }
    }
}
