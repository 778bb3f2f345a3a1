using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// When echo is on (default) you will see any messages typed added to the document from your Delta eg: & ?
    /// Since we don't really do this in the software, there is no need
    /// </summary>
    public class Echo : DeltaCommand
    {
		/// <summary>
		/// returns true if echo is enabled
		/// </summary>
        public FieldFlag IsEchoOn
        {
            // Index 0 is the only field, so this flag is the whole payload of the command.
            get { return this.Fields[0] as FieldFlag; }
        }

		public Echo(string strSendPrefix, string strReceivePrefix) : base("ECHO", strSendPrefix, strReceivePrefix)
		{
			// A single flag is sent and received as the echo on/off state.
			this.Fields.Add(new FieldFlag());
		}
    }
}
