using System;

namespace Valmebex.Utilities
{
    /// <summary>
    /// Base of the XML header that describes a binary (firmware) package; each package type adds
    /// its own properties.
    /// </summary>
    [Serializable]
    public class XMLBinaryPackageInfo
    {
    }
}
