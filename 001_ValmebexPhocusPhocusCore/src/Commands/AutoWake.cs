using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Switches the module's automatic waking of loggers on or off.
    /// </summary>
    public class AutoWake : PhocusCommand
    {
        #region Members

        private const string COMMAND = "AUTOWAKE";

        #endregion

        #region Properties

        /// <summary>
        /// Whether auto wake is on.
        /// </summary>
        public FieldFlag Enable { get; } = new FieldFlag();

        #endregion

        #region Constructors

        public AutoWake(bool enable)
            : base(COMMAND, "/", "")
        {
            Fields.Add(Enable);
            Enable.Value = enable;
        }

        #endregion
    }
}
