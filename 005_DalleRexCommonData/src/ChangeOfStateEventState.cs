/*
 * Lists the levels a change-of-state event can report, plus Unknown.
 */
namespace DalleRex.CommonData
{
    public enum ChangeOfStateEventState
    {
        ZeroLowLevel = 0,
        OneHighLevel = 1,
        Unknown = 2,
    }
}
