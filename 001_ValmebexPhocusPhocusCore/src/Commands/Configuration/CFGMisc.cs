using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The configuration's identity: guid and name, recording after the first epoch, and the ROL threshold.
    /// </summary>
    public class CFGMisc : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGMISC";

        #endregion

        #region Properties

        /// <summary>
        /// The configuration's guid, sent as hex.
        /// </summary>
        public FieldHex guid { get; } = new FieldHex();

        /// <summary>
        /// The configuration's name.
        /// </summary>
        public FieldString name { get; } = new FieldString();

        /// <summary>
        /// Record after the first epoch.
        /// </summary>
        public FieldFlag enable_recording_after_ep1 { get; } = new FieldFlag();

        /// <summary>
        /// ROL threshold.
        /// </summary>
        public FieldInt32 rol_threshold { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGMisc(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(guid);
            Fields.Add(name);
            Fields.Add(enable_recording_after_ep1);
            Fields.Add(rol_threshold);
        }

        #endregion
    }
}
