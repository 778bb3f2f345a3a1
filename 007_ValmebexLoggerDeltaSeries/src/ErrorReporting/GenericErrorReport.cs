/*
 * Event report built from a message and a header supplied by the caller. The message becomes the
 * report text and the header becomes the category name; both are fixed at construction.
 */
namespace Valmebex.Logger.DeltaSeries.ErrorReporting
{
    public class GenericErrorReport : EventReport
    {
        string strMessage = "";
        string strHeader = "";

        public GenericErrorReport(string message, string header)
        {
            strMessage = message;
            strHeader = header;
        }
        protected override string GenerateReportString()
        {
            return strMessage;
        }
        protected override string GetCategoryName()
        {
            return strHeader;
        }
    }
}
