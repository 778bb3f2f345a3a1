namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Resets the module's logger configuration to its defaults.
    /// </summary>
    public class ConfigReset : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGRESET";

        #endregion

        #region Constructors

        public ConfigReset(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion
    }
}
