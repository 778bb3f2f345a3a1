/*
 * Lists the states a data-logging event can report, such as a full or overwritten buffer, with
 * Unknown last.
 */
namespace DalleRex.CommonData
{
    public enum DataLoggingEventState
    {
        BufferFull = 0,
        BufferOverwrite = 1,
        AlternateLoggingActivated = 2,
        AlternateLoggingDeactivated = 3,
        HostPointersInvalid = 4,
        Unknown = 5,
    }
}
