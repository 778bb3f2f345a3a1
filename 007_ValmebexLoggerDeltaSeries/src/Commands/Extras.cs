/*
 * Maps two FCAL units fields onto the lines of EXTRAS.TXT, a name that is also the command prefix.
 * Queries go out through a FileRead, and other formats go out through a FileWriteString whose text
 * is rebuilt from the fields first. OnParse accepts either kind of reply and copies its lines into
 * the fields by position. A response or prefix matches when either inner command accepts it.
 */
using Valmebex.Logger.DeltaSeries.Commands.Enums;
using Valmebex.Logger.DeltaSeries.Events;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.Structures;
using DalleRex.CommonData;
using System;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class Extras : DeltaCommand, IFileSystemCommand
    {
        #region Constructors

        public Extras(string strSendPrefix, string strReceivePrefix )
            : base( m_filename,  strSendPrefix, strReceivePrefix )
        {
            IsVolatile = false;
            m_readfile = new FileRead( m_filename );
            m_writefile = new FileWriteString( strSendPrefix, strReceivePrefix, m_filename );

            // CommandPrefix equals EXTRAS.TXT here, so both inner commands target the same file as
            // this command.
            m_readfile.FilePath.Value = CommandPrefix;
            m_readfile.AcceptChanges();
            m_writefile.FilePath.Value = CommandPrefix;
            m_writefile.AcceptChanges();

            Fields.Add( new FieldUnits( DataUnitsEnum.FCAL ){Priority = FieldPriority.Always} );
            Fields.Add(new FieldUnits(DataUnitsEnum.FCAL) { Priority = FieldPriority.Always });
            
        }

        #endregion

        #region Private Members

        private void UpdateWriteCommand()
        {
            // Writes each field with ToString(false) followed by CRLF, then cuts the final two
            // characters, so texts A and B give A\r\nB; an empty field list would set Length to -2
            // and throw.
            var lines = Fields.Aggregate(new System.Text.StringBuilder(), (s, p) => s.Append(p.ToString(false) + "\r\n"), p=> { p.Length = p.Length - 2; return p.ToString(); }); //remove the last \r\n
            m_writefile.Lines.Value = lines;
        }

        protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            try
            {
                // A write reply is tried before a read reply. After either, error is null when
                // every line parsed or an InvalidParameterErrorReport for the first bad field, but
                // the method returns true in both cases.
                if( m_writefile.Parse( strCommand, out error ) )
                {
                    if( m_writefile.Lines.Value != "" )
                    {
                        // Splitting on CR and LF with empty entries removed keeps CRLF pairs and
                        // blank lines from shifting field positions.
                        error = ParseLines( m_writefile.Lines.Value.Split( new char[] { '\r', '\n' }, 
                                 StringSplitOptions.RemoveEmptyEntries ), strCommand );
                        
                    }
                }
                else if (m_readfile.Parse(strCommand, out error))
                {
                    if( m_readfile.Lines.Count >= 1 )
                    {
                        error = ParseLines( m_readfile.Lines.ToArray(), strCommand );
                    }
                }
                else
                {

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

        private CommandFormatErrorReport ParseLines(string[] lines, string fullCommand )
        {
            for( int i = 0; i < Fields.Count && i < lines.Count(); i++ )
            {
                if( !Fields[i].Parse( lines[i] ) )
                    return new InvalidParameterErrorReport( fullCommand, this, i );
            }
            return null;
        }  

        #endregion

        #region Public Methods

        public override string ToString( CommandFormat format )
        {
            if( format == CommandFormat.Query )
            {
                return m_readfile.ToString( CommandFormat.Query );
            }
            else
            {
                UpdateWriteCommand();
                return m_writefile.ToString( CommandFormat.Normal );
            }
        }

        public override bool VerifyResponse( string a_Data )
        {
            // The file name check is case-sensitive and applies to write and read responses alike.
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

        public string FilePath
        {
            get{ return m_filename; }
        }

        public FieldUnits Digital1FCALUnits
        {
            get{ return (FieldUnits)Fields[0]; }
        }

        public FieldUnits Digital2FCALUnits
        {
            get { return (FieldUnits)Fields[1]; }
        }

        #endregion

        private const string m_filename = "EXTRAS.TXT";
        FileRead m_readfile = null;
        FileWriteString m_writefile = null;
    }
}
