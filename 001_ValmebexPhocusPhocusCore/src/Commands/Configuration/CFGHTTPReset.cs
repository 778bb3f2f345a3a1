/*
 * A fieldless CFGHTTPRESET command; unlike the commands that take a prefix, its constructor always
 * sends with the fixed prefix "/".
 */
namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Resets the modem's HTTP settings.
    /// </summary>
    public class CFGHTTPReset : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGHTTPRESET";

        #endregion

        #region Constructors

        public CFGHTTPReset()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
