using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The drive-by days of the week, one bit a day.
    /// </summary>
    public class CFGWeek : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGWEEK";

        #endregion

        #region Properties

        /// <summary>
        /// The day mask, sent as hex.
        /// </summary>
        public FieldHex Day { get; } = new FieldHex();

        #endregion

        #region Constructors

        public CFGWeek(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(Day);
        }

        #endregion
    }
}
