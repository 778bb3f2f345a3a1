/*
 * Abstract base for per-channel commands that appends the channel index text to the prefix, uses
 * the "#" and "d" prefixes, stores the index and exposes a settable VersionInformation that stays
 * null until something assigns it.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    public abstract class ChannelIndexCommand : DeltaCommand, IVersionLimited
    {
        #region Properties
        public ChannelIndex ChannelIndex
        {
            get;
            private set;
        }
        #endregion

        #region Cosntruction
        public ChannelIndexCommand(string strCommandPrefix, ChannelIndex channelIndex)
            :base(strCommandPrefix + channelIndex.ToString(), "#", "d")
        {
            this.ChannelIndex = channelIndex;
            
        }
        #endregion
        #region IVersionLimited Members

        public VersionInformation VersionInformation
        {
            get;
            set;
        }

        #endregion
    }
}
