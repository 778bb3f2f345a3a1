namespace Valmebex.Data
{
    /// <summary>
    /// GPS confidence as a logger reports it; 0 is no fix. 252 to 255 also carry the hemisphere.
    /// </summary>
    public enum GpsConfidence
    {
        None = 0
    }

    /// <summary>
    /// A position and how confident the GPS was of it.
    /// </summary>
    public class Location
    {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public GpsConfidence Confidence { get; set; }

        /// <summary>
        /// True when the GPS had a fix.
        /// </summary>
        public bool isConfident
        {
            get { return Confidence != GpsConfidence.None; }
        }
    }
}
