namespace DalleRex.CommonData
{
    /// <summary>
    /// Reading intervals a logger can use; each value is the interval in seconds.
    /// </summary>
    public enum ReadingIntervalEnum
    {
        riUnknown = 0,
        ri1sec = 1,
        ri2sec = 2,
        ri5sec = 5,
        ri10sec = 10,
        ri15sec = 15,
        ri30sec = 30,
        ri1min = 60,
        ri2min = 120,
        ri5min = 300,
        ri10min = 600,
        ri15min = 900,
        ri30min = 1800,
        ri1hour = 3600,
        ri2hour = 7200,
        ri6hour = 21600,
        ri12hour = 43200,
        ri1day = 86400
    }
}
