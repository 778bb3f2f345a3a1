/*
 * A command with no fields that the module itself handles, because of the "/" prefix, to empty its
 * record store.
 */
namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Empties the module's record store.
    /// </summary>
    public class RecClear : PhocusCommand
    {
        #region Members

        private const string COMMAND = "RECCLEAR";

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is added to Fields, so the command is sent as just "/RECCLEAR", with no '='
        /// part.
        /// </summary>
        public RecClear()
            : base(COMMAND, "/", "")
        {
        }

        #endregion
    }
}
