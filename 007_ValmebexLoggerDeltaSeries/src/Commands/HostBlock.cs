/*
 * Maps the lines of HOST.TXT, a name that is also the command prefix, onto four fields in order:
 * PhoneNumber, LastRead (a slashed date), Notes and FTPPW. Queries go out as a FileRead and other
 * formats as a FileWriteString built from the fields, both followed by a NUL character. Replies
 * are checked against either inner command plus the file name. A read reply fills the fields line
 * by line, while a write reply is accepted without touching them.
 */
using Valmebex.Logger.DeltaSeries.Commands.Enums;
using Valmebex.Logger.DeltaSeries.Events;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.Structures;
using DalleRex.CommonData;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class HostBlock : DeltaCommand, IFileSystemCommand
    {
        #region Constructors

        public HostBlock(string strSendPrefix, string strReceivePrefix)
            : base(m_filename, strSendPrefix, strReceivePrefix)
        {
            m_readfile = new FileRead(m_filename);
            m_writefile = new FileWriteString(strSendPrefix, strReceivePrefix, m_filename);

            // CommandPrefix equals HOST.TXT here, so both inner commands target that file and the
            // FilePath property returns it.
            m_readfile.FilePath.Value = CommandPrefix;
            m_readfile.AcceptChanges();
            m_writefile.FilePath.Value = CommandPrefix;
            m_writefile.AcceptChanges();

            Fields.Add(new FieldString());
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.DateSlashed));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            IsVolatile = false;
        }

        #endregion

        #region Private Members

        private void UpdateWriteCommand()
        {
            // Joins every field's ToString with CRLF and no trailing separator; fields A, B, C and
            // D give A\r\nB\r\nC\r\nD, the same line order a read reply is parsed in.
            var lines = string.Empty;
            var firstfield = true;
            foreach (FieldBase field in Fields)
            {
                if( !firstfield )
                    lines += "\r\n";
                else
                    firstfield = false;
                lines += field.ToString();
            }
            m_writefile.Lines.Value = lines;
        }

        protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            try
            {
                // A write reply is tried first, and it returns true with the fields left as they
                // are.
                if (m_writefile.Parse(strCommand, out error))
                {
                    //do not support overwriting file commands. only readline.
                }
                else if (m_readfile.Parse(strCommand, out error))
                {
                    // Line i goes into field i; lines beyond the four fields are skipped, fewer
                    // lines leave later fields untouched, and each field's Parse result is
                    // ignored.
                    for (int i = 0; i < m_readfile.Lines.Count; i++)
                    {
                        if( Fields.Count > i )
                            Fields[i].Parse( m_readfile.Lines[i]  );
                    }
                }
                else
                {

                    // Index -1 is used because the reply matched neither inner command, rather
                    // than failing at a specific field.
                    error = new InvalidParameterErrorReport( strCommand, this, -1 );
                    return false;
                }
            }
            catch( Exception )
            {
                error = new InvalidFormatErrorReport( strCommand, this );
                return false;
            }
            return true;
        }
        #endregion

        #region Public Methods

        public override string ToString( CommandFormat format )
        {
            if (format == CommandFormat.Query)
            {
                return m_readfile.ToString(CommandFormat.Query) + "\0";
            }
            else
            {
                UpdateWriteCommand();
                return m_writefile.ToString(CommandFormat.Normal) + "\0";
            }
        }

        public override bool VerifyResponse( string a_Data )
        {
            // The file name must appear with this exact case for either kind of response to match.
            var writeResponseValid = m_writefile.VerifyResponse(a_Data) && a_Data.Contains(m_filename);
            if (!writeResponseValid)
                writeResponseValid = m_readfile.VerifyResponse(a_Data) && a_Data.Contains(m_filename);
            return writeResponseValid;
        }

        public override bool VerifyPrefix(string prefixToCheck)
        {
            return m_readfile.VerifyPrefix(prefixToCheck) || m_writefile.VerifyPrefix(prefixToCheck);
        }

        #endregion

        #region Public Properties

        public FieldString PhoneNumber
        {
            get{ return (FieldString)Fields[0]; }
        }

        public FieldDateTime LastRead
        {
            get{ return (FieldDateTime)Fields[1]; }
        }

        public FieldString Notes
        {
            get{ return (FieldString)Fields[2]; }
        }

        public FieldString FTPPW
        {
            get{ return (FieldString)Fields[3]; }
        }

        public string FilePath
        {
            get { return m_readfile.FilePath.Value; }
        }

        #endregion

        FileRead m_readfile = null;
        FileWriteString m_writefile = null;

        private const string m_filename = "HOST.TXT";
    }
}
