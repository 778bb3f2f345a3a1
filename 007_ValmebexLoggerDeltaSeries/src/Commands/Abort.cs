/*
 * Defines the ABORT command, which has no fields of its own. The constructor passes the name and
 * the send and receive prefixes to DeltaCommand, and parsing and formatting both fall through to
 * the base.
 */
using Valmebex.Logger.DeltaSeries.Interfaces;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class Abort : DeltaCommand
    {
        public Abort(string strSendPrefix = "#", string strReceivePrefix = "d")
            : base("ABORT", strSendPrefix, strReceivePrefix)
        {
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            return base.OnParse(strCommand, out error);
        }

        public override string ToString(CommandFormat format)
        {
            return base.ToString(format);
        }
    }
}
