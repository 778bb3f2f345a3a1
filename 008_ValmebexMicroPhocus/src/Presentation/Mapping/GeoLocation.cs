/*
 * Holds one latitude/longitude pair with a validity flag and a Wrap switch. Wrap decides whether
 * out-of-range values given to the Latitude and Longitude setters are folded back into range or
 * rejected with ArgumentOutOfRangeException. An instance can be built empty, from numbers, from
 * two strings (with culture-tolerant parsing and an optional rule that treats zero as unset) or as
 * a copy. Values render as six fixed decimals in the current culture for display, and as
 * invariant-culture text for map use and for the XML that Save writes and Load reads back.
 */
using System;
using System.Xml;
using System.Globalization;

using GeneralSettings;
namespace Valmebex.MicroPhocus.Presentation.Mapping
{
    public class GeoLocation
    {
        public GeoLocation()
        {
            IsValid = false;
            Wrap = true; // this prevents attempts to set out of bounds lat/lng values
        }

        /// <summary>
        /// The arguments go straight into the backing fields, so the setters' range checks and
        /// wrapping are skipped and a latitude of 95 is stored as given. IsValid is true whatever
        /// the values.
        /// </summary>
        public GeoLocation(double latitude, double longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
            IsValid = true;
            Wrap = true; // this prevents attempts to set out of bounds lat/lng values
        }

        public GeoLocation(string latitude, string longitude, bool zeroIsInvalid)
        {
            IsValid = false;
            Wrap = true; // this prevents attempts to set out of bounds lat/lng values
            if (!string.IsNullOrEmpty(latitude) && !string.IsNullOrEmpty(longitude))
            {
                // Invariant culture is tried first with thousands separators disallowed, so "51.5"
                // parses and "51,5" fails. Only then are both strings parsed again with the
                // current culture and default styles, which lets a comma-decimal culture read
                // "51,5" as 51.5. A failed TryParse writes 0 into its field, and IsValid stays
                // false unless one attempt parses both strings.
                if ((Double.TryParse(latitude, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _latitude) &&
                    Double.TryParse(longitude, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _longitude)) ||
                    (Double.TryParse(latitude, out _latitude) &&
                    Double.TryParse(longitude, out _longitude)))
                {
                    // With zeroIsInvalid, a location where either coordinate is exactly 0 (for
                    // example 0,51.5) is marked invalid even though it parsed; the parsed values
                    // are still kept in the fields.
                    if (zeroIsInvalid)
                        IsValid = !((_latitude == 0) || (_longitude == 0));
                    else
                        IsValid = true;
                }
            }
        }

        public GeoLocation(GeoLocation geoLocation)
        {
            _latitude = geoLocation.Latitude;
            _longitude = geoLocation.Longitude;
            IsValid = geoLocation.IsValid;
            Wrap = geoLocation.Wrap;
        }

        public Boolean IsValid { get; private set; }
        /// <summary>
        /// Only the Latitude and Longitude setters consult this. True folds out-of-range values
        /// back into range and false makes them throw; constructors and Load write the fields
        /// without checking it.
        /// </summary>
        public Boolean Wrap { get; set; }

        private Double _latitude;
        /// <summary>
        /// Returns the latitude
        /// </summary>
        public Double Latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                // Example of the fold: 100 gives 100 - floor(100/90)*90 = 100 - 90 = 10. Exactly
                // 90 or -90 is stored unchanged.
                if (value > 90)
                {
                    if (!Wrap) throw new ArgumentOutOfRangeException("value", "Latitude cannot be greater than 90 degrees");
                    value -= (Math.Floor(value / 90) * 90);
                }
                if (value < -90)
                {
                    if (!Wrap) throw new ArgumentOutOfRangeException("value", "Latitude cannot be less than -90 degrees");
                    // For a negative value floor rounds down, so -100 gives -100 - (-2*90) = 80.
                    value -= (Math.Floor(value / 90) * 90);
                }
                _latitude = value;
            }
        }

        /// <summary>
        /// Returns a latitude string for display
        /// </summary>
        public string DisplayLatitude
        {
            get
            {
                // F6 always gives six decimals with the current culture's separator, so 51.5
                // becomes "51.500000", or "51,500000" under a comma-decimal culture.
                return Latitude.ToString("F6");
            }
        }

        /// <summary>
        /// Returns a latitude string for Google Maps
        /// </summary>
        public string GoogleMapLatitude
        {
            get
            {
                return Latitude.ToString(CultureInfo.InvariantCulture);
            }
        }

        private Double _longitude;
        /// <summary>
        /// Returns the longitude
        /// </summary>
        public double Longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                if (value > 180)
                {
                    if (!Wrap) throw new ArgumentOutOfRangeException("value", "Longitude cannot be greater than 180 degrees");
                    // Example: 200 becomes -160, and -200 becomes -200 + 360 = 160.
                    value -= (Math.Floor((value + 180) / 360) * 360);
                }
                if (value < -180)
                {
                    if (!Wrap) throw new ArgumentOutOfRangeException("value", "Longitude cannot be less than -180 degrees");
                    value -= (Math.Floor((value + 180) / 360) * 360);
                }
                _longitude = value;
            }
        }

        /// <summary>
        /// Returns a longitude string for display
        /// </summary>
        public string DisplayLongitude
        {
            get
            {
                return Longitude.ToString("F6");
            }
        }

        /// <summary>
        /// Returns a longitude string for Google Maps
        /// </summary>
        public string GoogleMapLongitude
        {
            get
            {
                return Longitude.ToString(CultureInfo.InvariantCulture);
            }
        }

        public override string ToString()
        {
            // An invalid location renders as the fixed text "Not Set" even when its fields hold
            // numbers.
            if (!IsValid)
                return "Not Set";
            return DisplayLatitude + "," + DisplayLongitude;
        }

        /// <summary>
        /// Xml saving and loading
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeRoot"></param>
        public void Save(XmlDocument doc, XmlElement nodeRoot)
        {
            var _xmlHelper = new XmlHelper(doc);
            _xmlHelper.SaveItem(nodeRoot, "Latitude", GoogleMapLatitude);
            _xmlHelper.SaveItem(nodeRoot, "Longitude", GoogleMapLongitude);
        }

        /// <summary>
        /// Xml load
        /// </summary>
        /// <param name="xmlElement"></param>
        public void Load(XmlDocument doc, XmlElement xmlElement)
        {
            var _xmlHelper = new XmlHelper(doc);
            XmlElement elLatitude = _xmlHelper.GetElement(xmlElement, "Latitude");
            if (elLatitude != null)
            {
                // Uses the same invariant-then-current-culture order as the string constructor. A
                // missing element leaves the field unchanged, but an element that fails both
                // parses sets it to 0, since TryParse zeroes its output on failure. The value goes
                // straight into the field, so no wrapping is applied and IsValid is not updated.
                if (!Double.TryParse(elLatitude.InnerText, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _latitude))
                {
                    Double.TryParse(elLatitude.InnerText, out _latitude);
                }
            }
            XmlElement elLongitude = _xmlHelper.GetElement(xmlElement, "Longitude");
            if (elLongitude != null)
            {
                if (!Double.TryParse(elLongitude.InnerText, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _longitude))
                {
                    Double.TryParse(elLongitude.InnerText, out _longitude);
                }
            }
        }
        
    }
}
