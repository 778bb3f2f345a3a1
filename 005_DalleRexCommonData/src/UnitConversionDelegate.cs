namespace DalleRex.CommonData
{
    /// <summary>
    /// Converts a value between a unit and its group's base unit.
    /// </summary>
    public delegate decimal UnitConversionDelegate(decimal value);
}
