using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Selects the logger, by serial, that the module's radio commands go to.
    /// </summary>
    public class Target : PhocusCommand
    {
        #region Members

        private const string COMMAND = "TARGET";

        #endregion

        #region Properties

        /// <summary>
        /// The targeted logger's serial, sent as hex.
        /// </summary>
        public FieldHex Serial { get; } = new FieldHex();

        #endregion

        #region Constructors

        public Target(int serial)
            : base(COMMAND, "/", "")
        {
            Fields.Add(Serial);
            Serial.Value = serial;
        }

        #endregion
    }
}
