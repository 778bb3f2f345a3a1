using System.Linq;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// Specifies the priority of the field
    /// </summary>
    [System.ComponentModel.DefaultValue(FieldPriority.Normal)]
    public enum FieldPriority
    {
        /// <summary>
        /// It is a normal field
        /// </summary>
        Normal = 0,

        //Don't force but always edit it
        AlwaysNeverQuery = 1,

        //Always required to be edited
        Always = 2,

        /// <summary>
        /// Always set if it exists
        /// </summary>
        OnlyWhenChanged = 3,

        //Read only from device
        //Cannot be changed by the user( device will send query responses but never
        //receive them)
        //Used for fields that are probably derived from other fields ie. the "OK" field
        ReadOnly = 4
    }
}
