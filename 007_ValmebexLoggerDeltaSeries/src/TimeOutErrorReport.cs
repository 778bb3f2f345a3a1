/*
 * Reports a command that got no response before the timeout. The constructor writes a debug trace
 * with the command's prefix and the command, then keeps the command. The report text formats that
 * command into the timeout message.
 */
using System.Diagnostics;
using Valmebex.Logger.DeltaSeries.Commands;


namespace Valmebex.Logger.DeltaSeries
{
    public class TimeOutErrorReport : EventReport
    {
        public DeltaCommand SentCommand
        {
            get { return this.m_SentCommand; }
            set { this.m_SentCommand = value; }
        }
        private DeltaCommand m_SentCommand = null;


        public TimeOutErrorReport(DeltaCommand sentCommand)
        {
            // Reads sentCommand.CommandPrefix, so a null command throws here.
            Debug.WriteLine(string.Format("Failed to send command {0} due to a timeout while waiting for response. ( {1} )", sentCommand.CommandPrefix, sentCommand), "Error Report");
            this.m_SentCommand = sentCommand;
        }

        protected override string GenerateReportString()
        {
            return string.Format(Resources.String_ErrorDesc_Timeout, this.SentCommand);
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_Timeout;
        }

    }
}
