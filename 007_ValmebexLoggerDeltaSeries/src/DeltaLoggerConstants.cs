using System;

namespace Valmebex.Logger.DeltaSeries
{
    public class DeltaLoggerConstants
    {
        public const string LOGGER_FAMILY = "DeltaSeries";

        /// <summary>
        /// Hours, minutes, seconds: a two-second timeout. Static readonly because TimeSpan and
        /// Version cannot be const.
        /// </summary>
        public readonly static TimeSpan COMMAND_TIMEOUT = new TimeSpan(0,0,2);

        /// <summary>
        /// Three features share the 3.6 threshold.
        /// </summary>
        public readonly static Version WASTE_WATER_VERSION = new Version(3, 6);//version required for waste water addressing
        public readonly static Version HIGH_BOOST_TIME_VERSION = new Version(3, 6);//version required to send high boost
        public readonly static Version ADD_COMMAND_VERSION = new Version(3, 6);//command structure changed.
        public readonly static Version ROAMING_VERSION = new Version(3, 3);//roaming added in this version.

        public const string COMMAND_SEND_CHAR = "#";
        public const string COMMAND_RESPONSE_CHAR = "d";
    }
}
