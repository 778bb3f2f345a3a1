namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Wakes the targeted logger; fails when no logger answers.
    /// </summary>
    public class Wake : PhocusCommand
    {
        #region Members

        private const string COMMAND = "WAKE";

        #endregion

        #region Constructors

        public Wake()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
