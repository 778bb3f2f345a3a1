namespace DalleRex.CommonData
{
    /// <summary>
    /// When a configured event fires; stored by name in the event configuration XML.
    /// </summary>
    public enum EventSetupType
    {
        NotSet,
        GreaterThanThreshold,
        LowerThanThreshold,
        OutsideThresholds
    }
}
