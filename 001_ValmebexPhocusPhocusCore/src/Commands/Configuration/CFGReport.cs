using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The daily report time and period.
    /// </summary>
    public class CFGReport : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGREPORT";

        #endregion

        #region Properties

        /// <summary>
        /// Whether reports are sent.
        /// </summary>
        public FieldFlag enable { get; } = new FieldFlag();

        /// <summary>
        /// Report hour.
        /// </summary>
        public FieldInt32 hour { get; } = new FieldInt32();

        /// <summary>
        /// Report minute.
        /// </summary>
        public FieldInt32 minute { get; } = new FieldInt32();

        /// <summary>
        /// Minutes between reports.
        /// </summary>
        public FieldInt32 period_min { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGReport()
            : base(COMMAND, "/", "")
        {
            Fields.Add(enable);
            Fields.Add(hour);
            Fields.Add(minute);
            Fields.Add(period_min);
        }

        #endregion
    }
}
