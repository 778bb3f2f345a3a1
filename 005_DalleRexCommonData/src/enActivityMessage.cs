namespace DalleRex.CommonData
{
    /// <summary>
    /// Kind of an entry of the modem activity log; stored by name in the activity file.
    /// </summary>
    public enum enActivityMessage
    {
        Normal,
        Warning,
        Error
    }
}
