namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Clears every product configuration the module holds.
    /// </summary>
    public class CFGClear : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGCLEAR";

        #endregion

        #region Constructors

        public CFGClear(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion
    }
}
