/*
 * Report for an invalid parameter, with a fixed category and Reason as its text. Both properties
 * have private setters that the constructor leaves unset.
 */
namespace Valmebex.Logger.DeltaSeries.ErrorReporting
{
    public class InvalidFieldErrorReport : EventReport
    {
        public string PropertyName { get; private set; }
        public string Reason { get; private set; }

        public InvalidFieldErrorReport()
        {
        }

        protected override string GenerateReportString()
        {
            return Reason;
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_InvalidParameter;
        }
    }
}
