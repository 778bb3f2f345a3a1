using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The start times of up to three epochs a day, and whether every epoch is recorded.
    /// </summary>
    public class ConfigSchedule : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGSCHED";

        #endregion

        #region Properties

        /// <summary>
        /// Hour of the first epoch.
        /// </summary>
        public FieldInt32 Epoch1Hours { get; } = new FieldInt32();

        /// <summary>
        /// Minute of the first epoch.
        /// </summary>
        public FieldInt32 Epoch1Minutes { get; } = new FieldInt32();

        /// <summary>
        /// Hour of the second epoch.
        /// </summary>
        public FieldInt32 Epoch2Hours { get; } = new FieldInt32();

        /// <summary>
        /// Minute of the second epoch.
        /// </summary>
        public FieldInt32 Epoch2Minutes { get; } = new FieldInt32();

        /// <summary>
        /// Hour of the third epoch.
        /// </summary>
        public FieldInt32 Epoch3Hours { get; } = new FieldInt32();

        /// <summary>
        /// Minute of the third epoch.
        /// </summary>
        public FieldInt32 Epoch3Minutes { get; } = new FieldInt32();

        /// <summary>
        /// Record every epoch (survey mode).
        /// </summary>
        public FieldFlag RecordAll { get; } = new FieldFlag();

        #endregion

        #region Constructors

        public ConfigSchedule(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(Epoch1Hours);
            Fields.Add(Epoch1Minutes);
            Fields.Add(Epoch2Hours);
            Fields.Add(Epoch2Minutes);
            Fields.Add(Epoch3Hours);
            Fields.Add(Epoch3Minutes);
            Fields.Add(RecordAll);
        }

        #endregion
    }
}
