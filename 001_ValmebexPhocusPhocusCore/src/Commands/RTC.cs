using System;
using System.Collections.Generic;
using Valmebex.Phocus.PhocusCore.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// The real-time clock. A query reads the clock and whether it still needs setting; sending
    /// writes DeviceDateTime.
    /// </summary>
    public class RTC : PhocusCommand
    {
        #region Enums

        /// <summary>
        /// Which time a new clock command carries.
        /// </summary>
        public enum RTCEnum
        {
            /// <summary>
            /// The current UTC time, written to the targeted logger.
            /// </summary>
            UTC
        }

        #endregion

        #region Members

        private const string COMMAND = "RTC";
        private const string STATUS = "RTC STATUS";
        private const string NOT_SET = "NOT SET";

        #endregion

        #region Properties

        /// <summary>
        /// The clock's date and time.
        /// </summary>
        public FieldTimestamp DeviceDateTime { get; } = new FieldTimestamp();

        /// <summary>
        /// True when the last query reported the clock as not set.
        /// </summary>
        public bool UpdateRequired { get; private set; }

        #endregion

        #region Constructors

        public RTC(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(DeviceDateTime);
        }

        public RTC(RTCEnum time)
            : this("")
        {
            DeviceDateTime.Value = DateTime.UtcNow;
        }

        #endregion

        #region Methods

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            string value;
            if (commandResult == null)
            {
                return false;
            }
            UpdateRequired = commandResult.TryGetValue(STATUS, out value) && value.ToUpperInvariant().Contains(NOT_SET);
            ParseField(commandResult, COMMAND, DeviceDateTime);
            return true;
        }

        #endregion
    }
}
