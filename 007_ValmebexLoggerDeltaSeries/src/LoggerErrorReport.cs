/*
 * Describes an error command received from the logger. A null prefix or sent string is stored as
 * empty, so formatting never meets null. A non-empty prefix marks a reply to a sent command and
 * selects the fuller message; an empty prefix selects the unsolicited-error message.
 */
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries
{
    public class LoggerErrorReport : EventReport
    {
        public Error ErrorCommand { get; private set; }
        public string CommandPrefix { get; private set; }
        public string SentCommandString { get; private set; }

        public LoggerErrorReport(string commandPrefix, Error errorCommand)
            : this(commandPrefix, null, errorCommand)
        {
        }

        public LoggerErrorReport(string commandPrefix, string sentString, Error errorCommand)
        {
            ErrorCommand = errorCommand;
            if (sentString != null)
                SentCommandString = sentString;
            else
                SentCommandString = string.Empty;
            if (commandPrefix != null)
                CommandPrefix = commandPrefix;
            else
                CommandPrefix = string.Empty;
        }

        protected override string GenerateReportString()
        {
            if (CommandPrefix.Length != 0)
            {
                // The error type appears as its number followed by its own string form in
                // brackets, such as "3 (" + name + ")". After it come the prefix, the character
                // position, and either the sent text or the "unknown" text when the sent text is
                // empty.
                return string.Format(Resources.String_ErrorDesc_ErrorFromLogger, ((int)ErrorCommand.ErrorType.Value) + " (" + ErrorCommand.ErrorType.Value + ")", CommandPrefix, ErrorCommand.CharacterNumber, SentCommandString.Length == 0 ? Resources.String_ErrorDesc_SentCommandUnknown : SentCommandString);
            }
            else
            {
                // Without a prefix, only the numeric error type and the character position are
                // reported.
                return string.Format(Resources.String_ErrorDesc_UnsolicitedErrorFromLogger, (int)ErrorCommand.ErrorType.Value, ErrorCommand.CharacterNumber);
            }
        }

        protected override string GetCategoryName()
        {
            return Resources.String_ErrorType_ErrorFromLogger;
        }
    }
}
