using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The drive-by window and how often a logger transmits in it.
    /// </summary>
    public class CFGDriveBy : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGDRIVEBY";

        #endregion

        #region Properties

        /// <summary>
        /// Whether drive-by is on.
        /// </summary>
        public FieldFlag enable { get; } = new FieldFlag();

        /// <summary>
        /// Start hour.
        /// </summary>
        public FieldInt32 start_hour { get; } = new FieldInt32();

        /// <summary>
        /// Start minute.
        /// </summary>
        public FieldInt32 start_minute { get; } = new FieldInt32();

        /// <summary>
        /// End hour.
        /// </summary>
        public FieldInt32 end_hour { get; } = new FieldInt32();

        /// <summary>
        /// End minute.
        /// </summary>
        public FieldInt32 end_minute { get; } = new FieldInt32();

        /// <summary>
        /// Seconds between transmissions.
        /// </summary>
        public FieldInt32 tx_interval_secs { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGDriveBy(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(enable);
            Fields.Add(start_hour);
            Fields.Add(start_minute);
            Fields.Add(end_hour);
            Fields.Add(end_minute);
            Fields.Add(tx_interval_secs);
        }

        #endregion
    }
}
