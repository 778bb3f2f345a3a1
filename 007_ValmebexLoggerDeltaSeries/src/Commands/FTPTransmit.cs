/*
 * Declares the FTX command, passing the given send and receive prefixes to the base command.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FTPTransmit : DeltaCommand
    {
        public FTPTransmit(string strSendPrefix, string strReceivePrefix) :
            base("FTX", strSendPrefix, strReceivePrefix)
        {
            throw new Exception("Implement of fields for command are required!");
        }
    }
}
