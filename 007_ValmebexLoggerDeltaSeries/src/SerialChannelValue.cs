/*
 * Channel value for serial inputs, adding nothing to the inherited value, units and notification.
 */
namespace Valmebex.Logger.DeltaSeries
{
    public class SerialChannelValue:ChannelValueBase
    {
    }
}
