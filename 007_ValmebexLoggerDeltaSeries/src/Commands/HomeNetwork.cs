/*
 * Reads the file activity\Network.TXT, whose path is also this command's prefix, and keeps its
 * first line in the Name field. Only a FileRead is held, so every format produces the read
 * command. A reply is accepted when that FileRead accepts it and it contains the file name in any
 * letter case.
 */
using Valmebex.Logger.DeltaSeries.Commands.Enums;
using Valmebex.Logger.DeltaSeries.Events;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.Structures;
using DalleRex.CommonData;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class HomeNetwork : DeltaCommand
    {
        #region Constructors

        /// <summary>
        /// The C# escape yields a single backslash, giving activity\Network.TXT.
        /// </summary>
        private const string m_filename = "activity\\Network.TXT";

        FileRead m_readfile = null;


        public HomeNetwork(string strSendPrefix, string strReceivePrefix)
            : base(m_filename, strSendPrefix, strReceivePrefix)
        {
            IsVolatile = false;
            m_readfile = new FileRead(m_filename);
            m_readfile.FilePath.Value = CommandPrefix;
            m_readfile.AcceptChanges();

            Fields.Add(new FieldString());
        }

        #endregion

        #region Private Members

        protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            try
            {
                if (m_readfile.Parse(strCommand, out error))
                {
                    if( m_readfile.Lines.Count >= 1 )
                    {
                        // Only the first line is used and Name.Parse's result is ignored, so a bad
                        // name still returns true; a reply with no lines leaves Name as it was.
                        this.Name.Parse( m_readfile.Lines[0] );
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

        #endregion

        #region Public Methods

        public override string ToString( CommandFormat format )
        {
            return m_readfile.ToString(format);
        }

        public override bool VerifyResponse( string a_Data )
        {
            // Both sides are lower-cased, so ACTIVITY\NETWORK.TXT in a reply also matches.
            return m_readfile.VerifyResponse(a_Data) && a_Data.ToLower().Contains(m_filename.ToLower());
        }

        public override bool VerifyPrefix(string prefixToCheck)
        {
            return m_readfile.VerifyPrefix(prefixToCheck);
        }

        #endregion

        #region Public Properties

        public FieldString Name
        {
            get{ return (FieldString)Fields[0]; }
        }

        #endregion
    }
}
