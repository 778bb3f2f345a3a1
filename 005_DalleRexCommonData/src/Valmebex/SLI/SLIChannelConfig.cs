/*
 * Channel configuration for an SLI logger, passing its logger config to ChannelConfig.
 */
using DalleRex.CommonData;

namespace Valmebex.SLI
{
    public class SLIChannelConfig : ChannelConfig
    {
        public SLIChannelConfig(SLILoggerConfig objSLILoggerConfig)
            : base(objSLILoggerConfig)
        {
        }
    }
}
