/*
 * Defines Reset, a command that passes the name "RESET" and two empty strings to PhocusCommand and
 * adds nothing.
 */
namespace Valmebex.Phocus.PhocusCore.Commands
{
    public class Reset : PhocusCommand
    {
        #region Members

        private const string COMMAND = "RESET";

        #endregion

        #region Methods

        #region Constructors

        public Reset()
            : base("RESET", "", "")
        {
        }

        #endregion

        #endregion
    }
}
