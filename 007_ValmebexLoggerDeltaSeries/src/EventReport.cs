using System;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries
{
    /*
     * The goal of EventReport is a report class that extend allow for extension with different reports.
     * In the sake of code minimisation the design splits report functionality into simple ErrorReport class,
     * and extendable event report.
     * If a user wishes to present both errors and events to a user they could inherit from this class instead of ErrorReport
     */

    public abstract class EventReport
    {
        /// <summary>
        /// Subclasses supply text and category; both are produced anew on every read of ReportText
        /// and ErrorCategory.
        /// </summary>
        protected abstract string GenerateReportString();
        protected abstract string GetCategoryName();

        public DateTime TimeStamp { get; private set; }

        public string ErrorCategory { get { return GetCategoryName(); } }

        public EventReport()
        {
            // Local time captured at construction, not when the report text is read.
            TimeStamp = DateTime.Now;
        }

        public string ReportText
        {
            get
            {
                return GenerateReportString(); 
            }
        }
    }

    /// <summary>
    /// Placeholder report: category "No Error" with empty text.
    /// </summary>
    public class NoErrorReport : EventReport
    {
        public NoErrorReport() { }
        protected override string GetCategoryName()
        {
            return "No Error";
        }

        protected override string GenerateReportString()
        {
            return "";
        }
    }
}
