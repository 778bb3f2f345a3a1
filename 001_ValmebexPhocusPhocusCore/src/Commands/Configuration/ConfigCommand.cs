namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Asks the module for a summary of the configuration it holds for loggers.
    /// </summary>
    public class ConfigCommand : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFG";

        #endregion

        #region Constructors

        public ConfigCommand(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion
    }
}
