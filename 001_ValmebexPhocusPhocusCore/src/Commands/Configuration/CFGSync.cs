using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The modem's time synchronisation: server domain, daylight saving and UTC offset.
    /// </summary>
    public class CFGSync : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGSYNC";

        #endregion

        #region Properties

        /// <summary>
        /// Time server domain.
        /// </summary>
        public FieldString domain { get; } = new FieldString();

        /// <summary>
        /// Daylight saving adjustment.
        /// </summary>
        public FieldInt32 dst_adjust { get; } = new FieldInt32();

        /// <summary>
        /// Whole hours of UTC offset.
        /// </summary>
        public FieldInt32 offset { get; } = new FieldInt32();

        /// <summary>
        /// Day of the daylight saving change.
        /// </summary>
        public FieldInt32 day { get; } = new FieldInt32();

        /// <summary>
        /// Month of the change.
        /// </summary>
        public FieldInt32 month { get; } = new FieldInt32();

        /// <summary>
        /// Two-digit year of the change.
        /// </summary>
        public FieldInt32 year { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGSync()
            : base(COMMAND, "/", "")
        {
            Fields.Add(domain);
            Fields.Add(dst_adjust);
            Fields.Add(offset);
            Fields.Add(day);
            Fields.Add(month);
            Fields.Add(year);
        }

        #endregion
    }
}
