using System;
using Valmebex.Utilities;

namespace Valmebex.Logger.DeltaSeries.Firmware
{
    /// <summary>
    /// Header class that is serialised and deserialised using <see cref="System.Xml.Serialization.XmlSerializer"/>.
    /// </summary>
    /// <remarks>
    /// Note: This is required to be public for XML serialisation to work.
    /// </remarks>
    [Serializable]
    public class PlusSeriesPackageHeader : XMLBinaryPackageInfo
    {
        /// <summary>
        /// XmlSerializer round-trips only public read-write properties, so these need public get
        /// and set.
        /// </summary>
        public LoggerFirmwareType LoggerType { get; set; }

        public int ChannelCount { get; set; }
    }
}
