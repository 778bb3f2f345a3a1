using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Sets the module's charge state: 0 while a routine holds the module, 1 when it hands it back.
    /// </summary>
    public class CHG : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CHG";

        #endregion

        #region Properties

        /// <summary>
        /// The state written.
        /// </summary>
        public FieldInt32 State { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CHG(int state)
            : base(COMMAND, "/", "")
        {
            Fields.Add(State);
            State.Value = state;
        }

        #endregion
    }
}
