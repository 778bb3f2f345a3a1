namespace DalleRex.CommonData
{
    /// <summary>
    /// Marks response data that is saved to file.
    /// </summary>
    public interface ISaveableData
    {
    }
}
