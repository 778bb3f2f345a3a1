namespace Valmebex.Commands
{
    /// <summary>
    /// The format to use when generating output to the device
    /// </summary>
    public enum CommandFormat
    {
        /// <summary>
        /// Outputs all fields regardless of changes
        /// </summary>
        ForceAll,

        /// <summary>
        /// Normal format
        /// </summary>
        Normal,

        /// <summary>
        /// Only write fields that have changes
        /// </summary>
        ChangesOnly,

        /// <summary>
        /// Output a query command instead of the normal output
        /// </summary>
        Query,
    }
}
