/*
 * Defines RecReset, a command that only passes the fixed name "RECRESET", "/" and an empty string
 * to PhocusCommand.
 */
namespace Valmebex.Phocus.PhocusCore.Commands
{
    public class RecReset : PhocusCommand
    {
        #region Members

        private const string COMMAND = "RECRESET";

        #endregion

        #region Methods

        #region Constructiors

        public RecReset()
            : base("RECRESET", "/", "")
        {
        }

        #endregion

        #endregion
    }
}
