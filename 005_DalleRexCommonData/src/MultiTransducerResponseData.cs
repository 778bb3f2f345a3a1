namespace DalleRex.CommonData
{
    /// <summary>
    /// Summary description for MultiTransducerResponseData.
    /// </summary>
    public abstract class MultiTransducerResponseData
    {
        /// <summary>
        /// A public field, not a property; subclasses or callers set it after construction, and it
        /// stays Unknown otherwise.
        /// </summary>
        public TransducerType TransducerType = TransducerType.Unknown;

        /// <summary>
        /// Constructor - Defaults to Unknown type
        /// </summary>
        protected MultiTransducerResponseData()
        {
        }
    }
}
