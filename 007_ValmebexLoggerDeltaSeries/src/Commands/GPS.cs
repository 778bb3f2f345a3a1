using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Stores the coordinates as a two-line text file on the logger, using a file read for queries
    /// and a file write for updates.
    /// </summary>
    public class GPS : DeltaCommand, IFileSystemCommand
    {
        FileRead m_readfile;
        FileWriteString m_writefile;

        /// <summary>
        /// The file name is also passed as the command prefix, and responses are accepted only when
        /// they contain it.
        /// </summary>
        const string m_filename = @"CONFIG\GPS.TXT";

        public FieldFloat Latitude { get { return (FieldFloat)Fields[0]; } }
        public FieldFloat Longitude { get { return (FieldFloat)Fields[1]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strSendPrefix">the Prefix of the Command indicating what kind of parameter is being addressed</param>
        /// <param name="strReceivePrefix">the Prefix of the Response for the given Command</param>
        public GPS(string strSendPrefix, string strReceivePrefix) : base(m_filename, strSendPrefix, strReceivePrefix)
        {
            m_readfile = new FileRead(m_filename);
            m_writefile = new FileWriteString(strSendPrefix, strReceivePrefix, m_filename);
            // Both inner commands point at the same file; accepting changes makes that path their
            // baseline so it does not count as an edit.
            m_readfile.FilePath.Value = CommandPrefix;
            m_readfile.AcceptChanges();
            m_writefile.FilePath.Value = CommandPrefix;
            m_writefile.AcceptChanges();
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            // Marked non-volatile so the coordinates are treated as stored settings, not live
            // readings.
            IsVolatile = false;
        }

        void UpdateWriteCommand()
        {
            // Joins the fields with CRLF and no trailing newline, giving latitude on the first
            // line and longitude on the second.
            string c = string.Empty;
            bool b = true;
            foreach (FieldBase f in Fields)
            {
                if (!b)
                    c += "\r\n";
                else
                    b = false;
                c += f.ToString();
                
            }
            m_writefile.Lines.Value = c;
        }

        /// <summary>
        /// Extracts a value from a string, and populates the Field with that information
        /// </summary>
        /// <param name="strCommand">the string to extract from</param>
        /// <param name="error">out parameter for any errors that occur</param>
        /// <returns>True if successful</returns>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            try
            {
                // A response to a write is tried first; only if it is not one is it read as file
                // content.
                if (!m_writefile.Parse(strCommand, out error))
                {
                    if (m_readfile.Parse(strCommand, out error))
                    {
                        // Extra lines in the file beyond the two fields are ignored, and a shorter
                        // file leaves the later fields unchanged.
                        for (int i=0; i < m_readfile.Lines.Count;i++)
                        {
                            bool bResult = false;
                            if (i >= Fields.Count)
                                break;
                            // A line that does not parse does not fail the command; the result is
                            // not checked.
                            bResult = Fields[i].Parse(m_readfile.Lines[i]);
                        }
                    }
                    else
                    {
                        error = new InvalidParameterErrorReport(strCommand, this, -1);
                        return false;
                    }
                }
            }
            catch
            {
                error = new InvalidFormatErrorReport(strCommand, this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the formatted string to transfer to the logger
        /// </summary>
        /// <param name="format">The format of the output, Query, Normal or Ping</param>
        /// <returns></returns>
        public override string ToString(CommandFormat format)
        {
            if (format == CommandFormat.Query)
            {
                // A query only reads the file; the trailing null terminates the string sent to the
                // logger.
                return m_readfile.ToString(CommandFormat.Query) + "\0";
            }

            // The write text is rebuilt from the current fields on every send so it never lags
            // behind edits.
            UpdateWriteCommand();
            return m_writefile.ToString(CommandFormat.Normal) + "\0";
        }

        /// <summary>
        /// Compares the given response to what was expected
        /// </summary>
        /// <param name="a_Data">string to evaluate against</param>
        /// <returns></returns>
        public override bool VerifyResponse(string a_Data)
        {
            // Checks the write response first, then the read response; both must also mention the
            // file name.
            bool bResult = m_writefile.VerifyResponse(a_Data) && a_Data.Contains(m_filename);
            if (!bResult)
                bResult = m_readfile.VerifyResponse(a_Data) && a_Data.Contains(m_filename);
            return bResult;
        }
        public override bool VerifyPrefix(string prefixToCheck)
        {
            // Accepts the prefix of either inner command, since a reply may come from a read or a
            // write.
            return m_readfile.VerifyPrefix(prefixToCheck) || m_writefile.VerifyPrefix(prefixToCheck);
        }
        public string FilePath
        {
            get { return m_readfile.FilePath.Value; }
        }
    }
}
