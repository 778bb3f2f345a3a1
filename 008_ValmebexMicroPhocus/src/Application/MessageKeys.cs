namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// Enumeration of all Message keys.
    /// </summary>
    public enum MessageKeys
    {
        /// <summary>
        /// The navigate message, typically used to pass page navigation i.e. from one page to another.
        /// </summary>
        Navigate,
        /// <summary>
        /// A Logger has been connected.
        /// </summary>
        LoggerConnected,
        /// <summary>
        /// A Logger has been disconnected
        /// </summary>
        LoggerDisconnected,
        /// <summary>
        /// The application has started.
        /// </summary>
        AppStarted,
        /// <summary>
        /// The application is stopping.
        /// </summary>
        AppStopping,
        /// <summary>
        /// New Data message
        /// </summary>
        NewData,
        /// <summary>
        /// New alarm message
        /// </summary>
        NewAlarm,
        /// <summary>
        /// Logger settings have been made.
        /// </summary>
        SettingsChanged,
        /// <summary>
        /// New data from a logger has been written to the database.
        /// </summary>
        NewDataView,
        /// <summary>
        /// Open the log window.
        /// </summary>
        DisplayLog,
        /// <summary>
        /// Show a little notification
        /// </summary>
        ShowToast,
        DeviceConfigRead,
        ShowCommandOverview,
        ShowDialog,
        DisplayHelp,
        DisplayChartWindow,
        DisplayHistoWindow,
        DisplayReadbackResults,
        StartProcess,
        FinishProcess,
        /// <summary>
        /// Carries the batch id of the chosen group, or -1 when all loggers are shown.
        /// </summary>
        SelectedGroupChanged,
        /// <summary>
        /// Sent with a BatchDetail that the receiver fills in; its batch_id stays -1 when no group
        /// is selected.
        /// </summary>
        GetSelectedGroup,
        DisplayCommentWindow,
        UpdateCommentToolTip,
        CanUpdateDataPath,
        CannotUpdateDataPath,
        CanNavigate,
        CannotNavigate,
        EnableMap,
        DisableMap,
        ShowPopUp,
    }
}
