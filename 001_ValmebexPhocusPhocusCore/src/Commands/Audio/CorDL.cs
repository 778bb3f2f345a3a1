namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Makes the logger send its sound recordings into the module's file store.
    /// </summary>
    public class CorDL : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CORDL";

        #endregion

        #region Constructors

        public CorDL(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion
    }
}
