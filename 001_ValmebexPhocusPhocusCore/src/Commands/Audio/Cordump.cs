using System.Collections.Generic;
using System.Text;
using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Dumps one stored recording as hex text: 16-bit little-endian samples, the noise samples then the radio samples.
    /// </summary>
    public class Cordump : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CORDUMP";

        #endregion

        #region Properties

        /// <summary>
        /// The file's index in the store.
        /// </summary>
        public FieldInt32 file { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public Cordump(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(file);
        }

        #endregion

        #region Reply

        /// <summary>
        /// The recording's samples as hex text, joined from the reply's DATA lines in order.
        /// </summary>
        public string SoundString { get; private set; }

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            if (commandResult == null)
            {
                return false;
            }
            StringBuilder sound = new StringBuilder();
            string value;
            for (int line = 0; commandResult.TryGetValue("DATA " + line, out value); line++)
            {
                sound.Append(value);
            }
            SoundString = sound.ToString();
            return true;
        }

        #endregion
    }
}
