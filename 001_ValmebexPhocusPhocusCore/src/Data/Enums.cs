namespace Valmebex.Phocus.PhocusCore.Data
{
    /// <summary>
    /// What a module record holds (REC CONTENT). Text the enum lacks reads as None.
    /// </summary>
    public enum RecContent
    {
        None = 0,
        /// <summary>
        /// A deployment record: where and in what state a logger was deployed.
        /// </summary>
        Deployment = 1,
        LOGDEPLOY = Deployment
    }

    /// <summary>
    /// The kind of an epoch record (the digits of TYPE).
    /// </summary>
    public enum EpochLogType
    {
        None = 0,
        /// <summary>
        /// A noise-logging epoch with its results and histogram.
        /// </summary>
        NOISE_LOGGING = 1,
        Epoch = NOISE_LOGGING,
        /// <summary>
        /// A histogram taken during an epoch.
        /// </summary>
        INTERMEDIATE_BINS = 2,
        Histogram = INTERMEDIATE_BINS,
        /// <summary>
        /// A radio survey of the stations heard.
        /// </summary>
        SURVEY = 3,
        /// <summary>
        /// A sound recording's record.
        /// </summary>
        RECORDING = 4
    }

    /// <summary>
    /// An epoch's result (RESULT), numbered as the database's Epoch.ReportCode.
    /// </summary>
    public enum EpochStatusEnum
    {
        LOG_EPOCH_RESULT_ERROR = 0,
        LOG_EPOCH_RESULT_OK,
        LOG_EPOCH_RESULT_CANCELLED,
        LOG_EPOCH_RESULT_LOW_BAT,
        LOG_EPOCH_RESULT_LOW_TEMP,
        LOG_EPOCH_RESULT_RUNNING
    }

    /// <summary>
    /// How suitable a modem's cell is (STATUS).
    /// </summary>
    public enum RecStatus
    {
        Other = 0,
        Suitable,
        LowRSSI
    }

    /// <summary>
    /// The logger's product type, numbered as the remote service's logger type.
    /// </summary>
    public enum LoggerType
    {
        None = 0,
        PhocusHR = 1,
        PhocusSMS = 2,
        Phocus3 = 3,
        Phocus3M = 4
    }
}
