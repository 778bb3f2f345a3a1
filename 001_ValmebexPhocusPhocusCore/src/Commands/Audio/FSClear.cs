/*
 * Defines FSCLEAR as a command with no fields of its own, passing the caller's send prefix and an
 * empty third argument to PhocusCommand.
 */
namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Empties the module's file store.
    /// </summary>
    public class FSClear : PhocusCommand
    {
        #region Members

        private const string COMMAND = "FSCLEAR";

        #endregion

        #region Constructors

        public FSClear(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion
    }
}
