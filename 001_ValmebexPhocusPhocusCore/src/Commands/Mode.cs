using System.Collections.Generic;
using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    /// <summary>
    /// The module's operating modes.
    /// </summary>
    public enum ModeEnum
    {
        /// <summary>
        /// Active, with loggers' records taken with a new timestamp (the drive-by mode).
        /// </summary>
        Active_Newtime = 2
    }

    /// <summary>
    /// The module's mode. A query reads the current mode into the field, so sending the same
    /// command again restores it.
    /// </summary>
    public class Mode : PhocusCommand
    {
        #region Members

        private const string COMMAND = "MODE";

        #endregion

        #region Properties

        /// <summary>
        /// The mode number.
        /// </summary>
        public FieldInt32 Value { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public Mode()
            : base(COMMAND, "/", "")
        {
            Fields.Add(Value);
        }

        public Mode(ModeEnum mode)
            : this()
        {
            Value.Value = (int)mode;
        }

        #endregion

        #region Methods

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            return ParseField(commandResult, COMMAND, Value) || commandResult != null;
        }

        #endregion
    }
}
