namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Keeps the targeted logger awake for the next commands.
    /// </summary>
    public class StayAwake : PhocusCommand
    {
        #region Members

        private const string COMMAND = "STAYAWAKE";

        #endregion

        #region Constructors

        public StayAwake()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
