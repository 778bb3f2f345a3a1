using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The correlation settings: seconds of noise and of radio recorded, and the FM frequency.
    /// </summary>
    public class CFGCor : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGCOR";

        #endregion

        #region Properties

        /// <summary>
        /// Seconds of noise recorded.
        /// </summary>
        public FieldInt32 noise_secs { get; } = new FieldInt32();

        /// <summary>
        /// Seconds of radio recorded.
        /// </summary>
        public FieldInt32 radio_secs { get; } = new FieldInt32();

        /// <summary>
        /// FM frequency.
        /// </summary>
        public FieldInt32 fm_freq { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGCor(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(noise_secs);
            Fields.Add(radio_secs);
            Fields.Add(fm_freq);
        }

        #endregion
    }
}
