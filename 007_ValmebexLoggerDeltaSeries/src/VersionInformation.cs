/*
 * Optional lower and upper version bounds, with an extension method that checks a version against
 * them.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public class VersionInformation
    {
        public Version MinVersion;
        public Version MaxVersion;
        public bool HasMax;
        public bool HasMin;
    }

    public static class VersionLimitedExtensions
    {
        /// <summary>
        /// Without bounds, every version is supported. Each bound counts only when its Has flag is
        /// set, and both ends are inclusive. With only HasMax set and MaxVersion 2.0, version 2.0
        /// passes and 2.1 fails.
        /// </summary>
        public static bool IsSupported(this IVersionLimited item, Version version)
        {
            if (item.VersionInformation == null)
            {
                return true;
            }
            return
                (!item.VersionInformation.HasMax || version <= item.VersionInformation.MaxVersion) &&
                (!item.VersionInformation.HasMin || version >= item.VersionInformation.MinVersion);
        }
    }
}
