namespace Valmebex.MicroPhocus.Foundation
{
    /// <summary>
    /// Anomaly Levels which are derived out of the LCF values.
    /// </summary>
    public enum LCFLevelEnum
    {
        /// <summary>
        /// The numeric values rank the levels, 1 lowest to 4 highest.
        /// </summary>
        SteelBlue = 1,
        ForestGreen = 2,
        Orange = 3,
        Red = 4
    }
}
