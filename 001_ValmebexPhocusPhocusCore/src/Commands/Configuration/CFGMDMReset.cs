/*
 * A fieldless CFGMDMRESET command whose parameterless constructor always passes the fixed send
 * prefix "/" and an empty third argument to PhocusCommand.
 */
namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Resets the modem configuration.
    /// </summary>
    public class CFGMDMReset : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGMDMRESET";

        #endregion

        #region Constructors

        public CFGMDMReset()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
