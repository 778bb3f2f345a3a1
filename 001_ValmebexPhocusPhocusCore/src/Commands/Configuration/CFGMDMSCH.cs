using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The modem's transmission schedule: report type, period, first date, and HTTP or SMS.
    /// </summary>
    public class CFGMDMSCH : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGMDMSCH";

        #endregion

        #region Properties

        /// <summary>
        /// Report type, one character.
        /// </summary>
        public FieldString report_type { get; } = new FieldString();

        /// <summary>
        /// Days between transmissions.
        /// </summary>
        public FieldInt32 period { get; } = new FieldInt32();

        /// <summary>
        /// Day of the first transmission.
        /// </summary>
        public FieldInt32 day { get; } = new FieldInt32();

        /// <summary>
        /// Month of the first transmission.
        /// </summary>
        public FieldInt32 month { get; } = new FieldInt32();

        /// <summary>
        /// Two-digit year of the first transmission.
        /// </summary>
        public FieldInt32 year { get; } = new FieldInt32();

        /// <summary>
        /// Transmit over HTTP.
        /// </summary>
        public FieldFlag http { get; } = new FieldFlag();

        /// <summary>
        /// Transmit by SMS.
        /// </summary>
        public FieldFlag sms { get; } = new FieldFlag();

        #endregion

        #region Constructors

        public CFGMDMSCH()
            : base(COMMAND, "/", "")
        {
            Fields.Add(report_type);
            Fields.Add(period);
            Fields.Add(day);
            Fields.Add(month);
            Fields.Add(year);
            Fields.Add(http);
            Fields.Add(sms);
        }

        #endregion
    }
}
