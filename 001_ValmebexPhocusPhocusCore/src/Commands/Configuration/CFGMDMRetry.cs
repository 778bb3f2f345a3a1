using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// How often and how long apart the modem retries.
    /// </summary>
    public class CFGMDMRetry : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGMDMRETRY";

        #endregion

        #region Properties

        /// <summary>
        /// Retry attempts.
        /// </summary>
        public FieldInt32 retries { get; } = new FieldInt32();

        /// <summary>
        /// Minutes between retries.
        /// </summary>
        public FieldInt32 delay_mins { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGMDMRetry()
            : base(COMMAND, "/", "")
        {
            Fields.Add(retries);
            Fields.Add(delay_mins);
        }

        #endregion
    }
}
