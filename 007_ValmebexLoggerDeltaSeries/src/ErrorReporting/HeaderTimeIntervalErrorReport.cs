/*
 * Reports a logger response whose time interval was rejected, building on the command format error
 * report. The category names the time interval as an invalid value, and the report text puts the
 * description in front of the raw response string.
 */
using Valmebex.Logger.DeltaSeries.Commands;


namespace Valmebex.Logger.DeltaSeries.ErrorReporting
{
    /// <summary>
    /// Command format message that contains the string
    /// that was received from the Logger.
    /// </summary>
    public class HeaderTimeIntervalErrorReport : CommandFormatErrorReport
    {
        string m_Response = null;
        public HeaderTimeIntervalErrorReport(string responseCommand, DeltaCommand associatedCommand)
            : base(responseCommand, associatedCommand)
        {
            m_Response = responseCommand;
        }

        protected override string GetDescription()
        {
            return Resources.String_ErrorDesc_InvalidTimeInterval;
        }

        protected override string GetCategoryName()
        {
            return string.Format(Resources.String_ErrorType_ValueInvalid, Resources.String_TimeInterval);
        }

        protected override string GenerateReportString()
        {
            // With description D and response R this gives "D R". A null response gives "D "
            // because string.Format prints null as empty.
            return string.Format("{0} {1}", GetDescription(), m_Response);
        }
    }
}
