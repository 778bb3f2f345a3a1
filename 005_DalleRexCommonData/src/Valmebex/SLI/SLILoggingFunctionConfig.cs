/*
 * Logging-function configuration for an SLI channel, passing its channel config to
 * LoggingFunctionConfig.
 */
using DalleRex.CommonData;

namespace Valmebex.SLI
{
    public class SLILoggingFunctionConfig : LoggingFunctionConfig
    {
        public SLILoggingFunctionConfig(SLIChannelConfig objSLIChannelConfig)
            : base(objSLIChannelConfig)
        {
        }
    }
}
