using System;
using System.Collections.Generic;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Logger information. With the "/" prefix the module answers about itself; with an empty
    /// prefix the targeted logger answers, so a failure means it is out of range.
    /// </summary>
    public class LI : PhocusCommand
    {
        #region Members

        private const string COMMAND = "LI";
        private const string VERSION = "VERSION";

        #endregion

        #region Properties

        /// <summary>
        /// The firmware version from the last reply; null before one is read.
        /// </summary>
        public Version DeviceVersion { get; private set; }

        #endregion

        #region Constructors

        public LI(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion

        #region Methods

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            string value;
            Version version;
            if (commandResult != null && commandResult.TryGetValue(VERSION, out value) && Version.TryParse(value, out version))
            {
                DeviceVersion = version;
                return true;
            }
            return false;
        }

        #endregion
    }
}
