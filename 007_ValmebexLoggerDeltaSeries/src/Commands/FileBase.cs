/*
 * Base for commands under the FRD prefix whose first, always-sent field is a file path; subclasses
 * supply the bytes behind FileLength and may override ParseContent.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using System.Text.RegularExpressions;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public abstract class FileBase : DeltaCommand
    {
        public FileBase(string filePath, string sendPrefix = "#", string receivePrefix = "d")
            : base(FileRead.FILEREAD_PREFIX, sendPrefix, receivePrefix)
        {
            Fields.Add(new FieldString(filePath) { Priority = FieldPriority.Always });
        }

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
        }

        public int FileLength
        {
            get
            {
                return GetFileContents().Length;
            }
        }

        public abstract byte[] GetFileContents();

        public virtual bool ParseContent(string content)
        {
            return true;
        }

        public override bool VerifyResponse(string a_Data)
        {
            return Regex.IsMatch(a_Data, BuildRegex());
        }

        /// <summary>
        /// Case-insensitive: one of #, comma or d (fixed, not the constructor prefixes), then the
        /// command prefix, =, an optional backslash, the path, a comma, size digits and any CR or
        /// LF; everything after that is content. For path LOG.TXT, dFRD=LOG.TXT,12\r\nabc yields
        /// content abc.
        /// </summary>
        private string regex = @"(?i)^[{0},{1}]{2}=\\?{3},(?<filesize>\d+)[\r\n]*(?s)(?<content>.*)";

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            bool retval = base.OnParse(strCommand, out error);

            Match m = Regex.Match(strCommand, BuildRegex());

            if (m.Success)
            {
                // A match replaces the base result with ParseContent's, so it can turn a failed
                // base parse into success.
                retval = ParseContent(m.Groups["content"].Value);
            }
            return retval;
        }

        private string BuildRegex()
        {
            string retval = string.Format(regex, Regex.Escape("#"), Regex.Escape("d"), Regex.Escape(CommandPrefix), Regex.Escape(FilePath.Value));
            return retval;
        }
    }
}
