namespace DalleRex.CommonData
{
    /// <summary>
    /// Transducer a multi-transducer response came from.
    /// </summary>
    public enum TransducerType
    {
        Unknown
    }
}
