using System.Linq;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// Lock state values are distinct bits.
    /// </summary>
    public enum FieldLockStatus
    {
        /// <summary>
        /// The field is unlocked.
        /// </summary>
        Unlocked = 0x01,

        /// <summary>
        /// The field can be loaded from XML but will not be written to XML.
        /// </summary>
        ParseOnly = 0x02,

        /// <summary>
        /// The field is frozen, and cannot be changed.
        /// </summary>
        Frozen = 0x04
    }
}
