using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// Asks the module which loggers are in radio range. The reply lists their serials in hex.
    /// </summary>
    public class Find : PhocusCommand
    {
        #region Members

        private const string COMMAND = "FIND";
        private const string LOGGERS = "LOGGERS";

        #endregion

        #region Properties

        /// <summary>
        /// The serials found by the last reply.
        /// </summary>
        public IEnumerable<int> LoggersInRange { get; private set; } = new HashSet<int>();

        #endregion

        #region Constructors

        public Find()
            : base(COMMAND, "/", "")
        {
        }

        #endregion

        #region Methods

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            string value;
            if (commandResult == null || !commandResult.TryGetValue(LOGGERS, out value))
            {
                return false;
            }
            LoggersInRange = new HashSet<int>(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(serial => Convert.ToInt32(serial.Trim(), 16)));
            return true;
        }

        #endregion
    }
}
