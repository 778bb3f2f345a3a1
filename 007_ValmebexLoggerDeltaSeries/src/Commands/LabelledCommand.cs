using System.Xml.Serialization;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Base class for commands that have a label after the prefix, eg ACT1, ACT2.
    /// </summary>
    public abstract class LabelledCommand : DeltaCommand
    {
        /// <summary>
        /// Gets whatever this command has a label, e.g ACT1.
        /// </summary>
        public string Label
        {
            get;
            private set;
        }

        /// <summary>
        /// The label is appended straight to the prefix, so ACT and 1 give ACT1. Label is fixed
        /// here; setting CommandPrefix later does not change it.
        /// </summary>
        public LabelledCommand(string strCommandPrefix, string strLabel, string strSendPrefix, string strReceivePrefix)
            : base(strCommandPrefix + strLabel, strSendPrefix, strReceivePrefix)
        {
            Label = strLabel;
        }
    }
}
