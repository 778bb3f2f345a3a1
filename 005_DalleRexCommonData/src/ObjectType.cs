namespace DalleRex.CommonData
{
    /// <summary>
    /// Type of an object of the site tree. The order matters: Root &lt; Group &lt; SubGroup &lt; Site &lt;
    /// the data types; the values follow BaseNode.NodeType.
    /// </summary>
    public enum ObjectType
    {
        Unknown = 0,
        Root = 1,
        Group = 2,
        SubGroup = 4,
        Site = 8,
        LoggedData = 16,
        SetupData = 32,
        EventData = 64,
        SignalTest = 128
    }
}
