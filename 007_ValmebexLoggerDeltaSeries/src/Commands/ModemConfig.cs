/*
 * Builds the modem settings as text and sends them as a file write, not as its own field list. The
 * four fields hold band, user id, password and a socket-save value. ToString turns these into AT#
 * lines, stores them in the wrapped FileWriteString and returns that command's text. Parsing,
 * response checks and prefix checks all go to the same FileWriteString, so this command's own
 * fields are not filled from replies.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using System;
    using System.Text;

    using Valmebex.Logger.DeltaSeries.Fields;

    /// <summary>
    /// Holds write commands for the Modem Config values
    /// </summary>
    public class ModemConfig : DeltaCommand
    {
        #region Members
        /// <summary>
        /// The same path is passed to the base as the command name, so CommandPrefix and the file
        /// path match.
        /// </summary>
        public const string MODEM_FILE_NAME = @"CONFIG\MDMCFG.ATS";

        private const string AT = "AT#";
        private const string BND = "BND";
        private const string USER_ID = "USERID";
        private const string PASSW = "PASSW";
        private const string SKTSAV = "SKTSAV";

        /// <summary>
        /// Created once in the constructor and reused for every ToString, parse and verification
        /// call.
        /// </summary>
        private FileWriteString m_writefile;

        private bool IsEseye;

        public FieldInt32 Band
        {
            get { return Fields[0] as FieldInt32; }
        }
        public FieldString UserId
        {
            get { return Fields[1] as FieldString; }
        }
        public FieldString Pswd
        {
            get { return Fields[2] as FieldString; }
        }
        public FieldString SktSave
        {
            get { return Fields[3] as FieldString; }
        }

        /// <summary>
        /// For example, Band 3 gives AT#BND=3, using the Band field's own text form.
        /// </summary>
        private string BandCommand
        {
            get
            {
                return String.Format("{0}{1}={2}", AT, BND, Band.ToString());
            }
        }
        private string UserIdCommand
        {
            get
            {
                // The user id is wrapped in double quotes without escaping anything inside it.
                return String.Format("{0}{1}=\"{2}\"", AT, USER_ID, UserId.Value);
            }
        }
        private string PswdCommand
        {
            get
            {
                return String.Format("{0}{1}=\"{2}\"", AT, PASSW, Pswd.Value);
            }
        }
        private string SktSaveCommand
        {
            get
            {
                // SktSave's value is not used; the line is the bare AT#SKTSAV.
                return String.Format("{0}{1}", AT, SKTSAV);
            }
        }

        #endregion


        #region Constructor

        public ModemConfig(string strSendPrefix, string strReceivePrefix, bool isEseye): base("CONFIG\\MDMCFG.ATS", strSendPrefix, strReceivePrefix)
        {
            m_writefile = new FileWriteString(strSendPrefix, strReceivePrefix, MODEM_FILE_NAME);
            m_writefile.FilePath.Value = CommandPrefix;
            m_writefile.AcceptChanges();

            Fields.Add(new FieldInt32());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());

            IsEseye = isEseye;
        }

        #endregion

        #region Private Methods

        private void UpdateWriteCommand()
        {
            // With Band 3, user id "u", password "p" and IsEseye false, the text is AT#BND=3,
            // AT#USERID="u", AT#PASSW="p" and AT#SKTSAV, each followed by Environment.NewLine.
            // With IsEseye true, only the USERID and PASSW lines remain. With Band -1 and an empty
            // user id, the text is empty.
            StringBuilder command = new StringBuilder();

            // Escape the Band if default(-1) or use eseye.
            if (Band.Value != -1 && !IsEseye)
            {
                command.AppendLine(BandCommand);
            }

            // Dont write user id if null or empty
            if (!String.IsNullOrEmpty(UserId.Value))
            {
                command.AppendLine(UserIdCommand);
                // The password line is written only together with the user id, so a password set
                // without a user id is not sent.
                command.AppendLine(PswdCommand);
                // Eseye has no such command
                if (!IsEseye)
                {
                    command.AppendLine(SktSaveCommand);
                }
            }

            m_writefile.Lines.Value = command.ToString();
        }

        #endregion

        #region Override Methods
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            try
            {
                // A false result from the file command is replaced by a parameter error with index
                // -1, discarding the file command's own report.
                if (!m_writefile.Parse(strCommand, out error))
                {
                    error = new InvalidParameterErrorReport(strCommand, this, -1);
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception during the file parse becomes a format error instead of
                // propagating.
                error = new InvalidFormatErrorReport(strCommand, this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called to allow the commmand to create an overridable string prefix needed to send this command
        /// </summary>
        public override string ToString(CommandFormat format)
        {
            // The file lines are rebuilt on each call, so field changes made since the last send
            // are included. The format argument is ignored.
            UpdateWriteCommand();

            return m_writefile.ToString(CommandFormat.Normal); // line cr are no longer usually needed use normal
        }

        public override bool VerifyResponse(string a_Data)
        {
            bool result = m_writefile.VerifyResponse(a_Data);

            return result;
        }

        /// <summary>
        /// Verifies the prefix through the file write command.
        /// </summary>
        public override bool VerifyPrefix(string prefixToCheck)
        {
            return m_writefile.VerifyPrefix(prefixToCheck);
        }

        #endregion Override Methods
    }
}
