using System.Collections.Generic;
using System.Globalization;
using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Asks for the description of one stored recording: its sample rate and how many noise and radio samples it holds.
    /// </summary>
    public class CorMeta : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CORMETA";

        #endregion

        #region Properties

        /// <summary>
        /// The file's index in the store.
        /// </summary>
        public FieldInt32 index { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CorMeta(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(index);
        }

        #endregion

        #region Reply

        /// <summary>
        /// Samples per second.
        /// </summary>
        public int SampleRate { get; private set; }

        /// <summary>
        /// How many 16-bit noise samples the dump starts with.
        /// </summary>
        public int NoiseSamples { get; private set; }

        /// <summary>
        /// How many 16-bit radio samples follow the noise samples.
        /// </summary>
        public int RadioSamples { get; private set; }

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            string value;
            if (commandResult == null || !commandResult.TryGetValue("SAMPLE RATE", out value))
            {
                return false;
            }
            SampleRate = int.Parse(value, CultureInfo.InvariantCulture);
            NoiseSamples = commandResult.TryGetValue("NOISE SAMPLES", out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
            RadioSamples = commandResult.TryGetValue("RADIO SAMPLES", out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
            return true;
        }

        #endregion
    }
}
