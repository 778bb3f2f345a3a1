namespace DalleRex.CommonData
{
    /// <summary>
    /// Why a message could not be sent.
    /// </summary>
    public enum MessageFailReason
    {
        Unknown,
        Timeout,
        Rejected
    }
}
