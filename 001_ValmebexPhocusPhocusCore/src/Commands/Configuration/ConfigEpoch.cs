using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The epoch settings: length, epochs per day, outlier threshold and the thresholds TH2 to TH4.
    /// </summary>
    public class ConfigEpoch : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGEPOCH";

        #endregion

        #region Properties

        /// <summary>
        /// Epoch length in seconds.
        /// </summary>
        public FieldInt32 EpochLength { get; } = new FieldInt32();

        /// <summary>
        /// Most epochs in one day.
        /// </summary>
        public FieldInt32 MaxEpochPerDay { get; } = new FieldInt32();

        /// <summary>
        /// Outlier threshold.
        /// </summary>
        public FieldInt32 OutlierThreshold { get; } = new FieldInt32();

        /// <summary>
        /// Threshold 2.
        /// </summary>
        public FieldInt32 TH2 { get; } = new FieldInt32();

        /// <summary>
        /// Threshold 3.
        /// </summary>
        public FieldInt32 TH3 { get; } = new FieldInt32();

        /// <summary>
        /// Threshold 4.
        /// </summary>
        public FieldInt32 TH4 { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public ConfigEpoch(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(EpochLength);
            Fields.Add(MaxEpochPerDay);
            Fields.Add(OutlierThreshold);
            Fields.Add(TH2);
            Fields.Add(TH3);
            Fields.Add(TH4);
        }

        #endregion
    }
}
