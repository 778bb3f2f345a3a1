namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Makes the module download the targeted logger's records into its record store; the reply lines are kept in Report.
    /// </summary>
    public class RecDL : PhocusCommand
    {
        #region Members

        private const string COMMAND = "RECDL";

        #endregion

        #region Constructors

        public RecDL()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
