namespace DalleRex.CommonData
{
    /// <summary>
    /// Kind of a logged event entry; stored by name in the event data XML.
    /// </summary>
    public enum EventType
    {
        DataLogging,
        Threshold,
        ChangeOfState,
        System,
        Noise,
        Alarm
    }
}
