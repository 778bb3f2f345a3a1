namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Makes the module write the configuration it holds to the targeted logger.
    /// </summary>
    public class CFGWrite : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGWRITE";

        #endregion

        #region Constructors

        public CFGWrite()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
