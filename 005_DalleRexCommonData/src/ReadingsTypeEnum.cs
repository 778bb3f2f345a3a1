namespace DalleRex.CommonData
{
    /// <summary>
    /// How the readings of a logging function are taken over each interval.
    /// </summary>
    public enum ReadingsTypeEnum
    {
        Unknown = 0,
        Average,
        Min,
        Max,
        PeriodTotal,
        CumulativeTotal,
        Comparison
    }
}
