/*
 * Describes why a command string failed to parse. The abstract base keeps the raw response and the
 * command it was parsed against, and builds its report text by putting a subclass description and
 * that response into a resource template. Each subclass supplies a category name and a description
 * for one kind of failure: wrong parameter count, bad parameter, wrong prefix or bad format.
 * ValidCommandReport stands for "no error" and replaces the whole report text with a fixed marker.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    public abstract class CommandFormatErrorReport : EventReport
    {
        /// <summary>
        /// This is null for ValidCommandReport, and it is set only through the constructor.
        /// </summary>
        public DeltaSeries.Commands.DeltaCommand AssociatedCommand { get; private set; }

        /// <summary>
        /// The raw command string that was being parsed. It becomes the second format argument of
        /// the report text.
        /// </summary>
        private string m_Response = null;

        protected CommandFormatErrorReport(string responseCommand, DeltaCommand associatedCommand)
            : base()
        {
            m_Response = responseCommand;
            AssociatedCommand = associatedCommand;
        }

        protected override string GenerateReportString()
        {
            // Passes the subclass description and the stored response as the two format arguments,
            // so the resource template decides how they are laid out.
            return string.Format(Resources.String_CommandFormatError_AdditionalInfo, GetDescription(), m_Response);
        }

        protected abstract string GetDescription();
    }

    public class ValidCommandReport : CommandFormatErrorReport
    {
        /// <summary>
        /// Both values are null, which is why this class overrides GenerateReportString rather than
        /// letting the base format a null response.
        /// </summary>
        public ValidCommandReport() : base(null, null) { }
        protected override string GetCategoryName()
        {
            return "<NO ERROR>";
        }

        protected override string GetDescription()
        {
            return "";
        }

        protected override string GenerateReportString()
        {
            return "<NO ERROR>";
        }
    }
    
    public class ParameterCountErrorReport : CommandFormatErrorReport
    {
        private int m_NumReceived = 0;

        public int NumberReceived
        {
            get { return m_NumReceived; }
        }

        private int m_NumExpected = 0;

        public int NumberExpected
        {
            get { return m_NumExpected; }
        }

        /// <summary>
        /// The constructor takes the received count before the expected count, but GetDescription
        /// formats them in the opposite order.
        /// </summary>
        public ParameterCountErrorReport(string responseCommand, DeltaCommand associatedCommand, int numReceived, int numExpected)
            : base(responseCommand, associatedCommand)
        {
            m_NumExpected = numExpected;
            m_NumReceived = numReceived;
        }

        protected override string GetDescription()
        {
            // Reads CommandPrefix from the associated command, so this report needs a non-null
            // command. The format arguments are prefix, expected count, then received count.
            return string.Format(Resources.String_ErrorDesc_ParameterCountInvalid, AssociatedCommand.CommandPrefix, m_NumExpected, m_NumReceived);
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_ParameterCountInvalid;
        }
    }

    public class InvalidParameterErrorReport : CommandFormatErrorReport
    {
        private int m_ParameterIndex = 0;

        public int ParameterIndex
        {
            get { return m_ParameterIndex; }
        }

        /// <summary>
        /// DeltaCommand.OnParse passes the zero-based position in the split field array, so a
        /// failure in the third data field gives 2.
        /// </summary>
        public InvalidParameterErrorReport(string responseCommand, DeltaCommand associatedCommand, int parameterIndex)
            : base(responseCommand, associatedCommand)
        {
            m_ParameterIndex = parameterIndex;
        }

        protected override string GetDescription()
        {
            return string.Format(Resources.String_ErrorDesc_InvalidParameter, m_ParameterIndex);
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_InvalidParameter;
        }
    }

    public class WrongPrefixErrorReport : CommandFormatErrorReport
    {
        public WrongPrefixErrorReport(string responseCommand, DeltaCommand associatedCommand)
            : base(responseCommand, associatedCommand)
        { }

        protected override string GetDescription()
        {
            // Unlike the other descriptions, this one is fixed text with no command prefix in it.
            return Resources.String_ErrorDesc_WrongPrefix;
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_WrongPrefix;
        }
    }

    public class InvalidFormatErrorReport : CommandFormatErrorReport
    {
        public InvalidFormatErrorReport(string responseCommand, DeltaCommand associatedCommand)
            : base(responseCommand, associatedCommand)
        { }

        protected override string GetDescription()
        {
            // Names the command through AssociatedCommand.CommandPrefix, so the associated command
            // must be set.
            return string.Format(Resources.String_ErrorDesc_CommandFormat, AssociatedCommand.CommandPrefix);
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_CommandFormat;
        }
    }
}
