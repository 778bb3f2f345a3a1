/*
 * Channel value for analogue inputs, adding nothing to the inherited value, units and
 * notification.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
    public class AnalogueChannelValue:ChannelValueBase
    {
    }
}
