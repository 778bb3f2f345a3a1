using System;
using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The comms module's own settings. Callers remove fields by position for older modules, so
    /// the order is fixed: auto_readback is index 5, gps_lock and gps_sats are 8 and 9.
    /// </summary>
    public class CommsConfig : PhocusCommand
    {
        #region Members

        private const string COMMAND = "COMMSCFG";

        #endregion

        #region Properties

        /// <summary>
        /// Display language (0 English, 5 German).
        /// </summary>
        public FieldInt32 lcd_language { get; } = new FieldInt32();

        /// <summary>
        /// Hours of the local UTC offset.
        /// </summary>
        public FieldInt32 timezone_hrs { get; } = new FieldInt32();

        /// <summary>
        /// Minutes of the local UTC offset.
        /// </summary>
        public FieldInt32 timezone_mins { get; } = new FieldInt32();

        /// <summary>
        /// Commissioning delay.
        /// </summary>
        public FieldInt32 commissioning { get; } = new FieldInt32();

        /// <summary>
        /// Whether the module reports over its ROP link.
        /// </summary>
        public FieldFlag rop { get; } = new FieldFlag();

        /// <summary>
        /// Auto download threshold (3 on, 0 off).
        /// </summary>
        public FieldInt32 auto_readback { get; } = new FieldInt32();

        /// <summary>
        /// Kept in place so that the fields after it keep their positions.
        /// </summary>
        public FieldInt32 reserved_6 { get; } = new FieldInt32();

        /// <summary>
        /// Kept in place so that the fields after it keep their positions.
        /// </summary>
        public FieldInt32 reserved_7 { get; } = new FieldInt32();

        /// <summary>
        /// Whether the module waits for a GPS lock.
        /// </summary>
        public FieldFlag gps_lock { get; } = new FieldFlag();

        /// <summary>
        /// Satellites needed for a lock.
        /// </summary>
        public FieldInt32 gps_sats { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CommsConfig(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(lcd_language);
            Fields.Add(timezone_hrs);
            Fields.Add(timezone_mins);
            Fields.Add(commissioning);
            Fields.Add(rop);
            Fields.Add(auto_readback);
            Fields.Add(reserved_6);
            Fields.Add(reserved_7);
            Fields.Add(gps_lock);
            Fields.Add(gps_sats);
        }

        /// <summary>
        /// The fields are the same for every module version; callers remove those an older module
        /// lacks.
        /// </summary>
        public CommsConfig(Version version, string sendPrefix)
            : this(sendPrefix)
        {
        }

        #endregion
    }
}
