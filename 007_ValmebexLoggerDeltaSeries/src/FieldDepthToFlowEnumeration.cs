using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// The derived-data (depth to flow) calculation an analogue channel uses, sent as its number.
    /// </summary>
    public class FieldDepthToFlowEnumeration : FieldUInt8
    {
    }
}
