using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The modem's numbers and registration timeouts.
    /// </summary>
    public class CFGMDM : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGMDM";

        #endregion

        #region Properties

        /// <summary>
        /// Host phone number.
        /// </summary>
        public FieldString host_no { get; } = new FieldString();

        /// <summary>
        /// Alarm phone number.
        /// </summary>
        public FieldString alarm_no { get; } = new FieldString();

        /// <summary>
        /// Roaming registration timeout in seconds.
        /// </summary>
        public FieldInt32 roaming_reg_timeout { get; } = new FieldInt32();

        /// <summary>
        /// Home registration timeout in seconds.
        /// </summary>
        public FieldInt32 home_reg_timeout { get; } = new FieldInt32();

        /// <summary>
        /// Commissioning number.
        /// </summary>
        public FieldString comm_no { get; } = new FieldString();

        #endregion

        #region Constructors

        public CFGMDM()
            : base(COMMAND, "/", "")
        {
            Fields.Add(host_no);
            Fields.Add(alarm_no);
            Fields.Add(roaming_reg_timeout);
            Fields.Add(home_reg_timeout);
            Fields.Add(comm_no);
        }

        public CFGMDM(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(host_no);
            Fields.Add(alarm_no);
            Fields.Add(roaming_reg_timeout);
            Fields.Add(home_reg_timeout);
            Fields.Add(comm_no);
        }

        #endregion
    }
}
