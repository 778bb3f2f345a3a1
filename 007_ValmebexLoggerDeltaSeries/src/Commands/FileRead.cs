/*
 * Reads a file with the FRD command, always using # and d as prefixes, with the path (always sent)
 * and a 32-bit size as fields. The first line of a reply is parsed as the command itself. The
 * remaining lines are kept in order in Lines for wrapping commands to read.
 */
using System.Collections.Generic;
using System;
using Valmebex.Logger.DeltaSeries.Fields;
using System.Diagnostics;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileRead : DeltaCommand
    {
        #region Members

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
        }

        public FieldUInt32 FileSize
        {
            get { return (FieldUInt32)Fields[1]; }
        }

        private List<string> lines = new List<string>();
        public List<string> Lines
        {
            get { return lines; }
            set { lines = value; }
        }
        #endregion

        #region Constructors

         public FileRead(string strFilePath)
            : base( FILEREAD_PREFIX, "#", "d" )
        {
            Fields.Add( new FieldString(strFilePath) );
            Fields.Add( new FieldUInt32() );
            FilePath.Priority = FieldPriority.Always;
        }

         protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            error = new ValidCommandReport();
            bool retval = true;
            try
            {

                // CRs are dropped and empty parts kept, so a header followed by $0abc\r\n$0def\r\n
                // gives Lines abc, def and a final empty string; every $0 is removed, not only a
                // leading one.
                var parts = strCommand.Replace("\r", "").Split(new string[] { "\n" }, StringSplitOptions.None);
                if (retval = base.OnParse(parts[0], out error))
                {
                    // Cleared only once the header parses, so a failed parse keeps the previous
                    // lines.
                    Lines.Clear();
                    for (int i = 1; i < parts.Length; i++)
                    {
                        //strip off prefix
                        Lines.Add(parts[i].Replace("$0", ""));
                    }
                }
            }
            catch( Exception ex )
            {
                System.Diagnostics.Debug.WriteLine("Parse failed with : " + ex.Message);
                retval = false;
                error = new InvalidFormatErrorReport( strCommand, this );
            }
            return retval;
        }

        #endregion

        public static string FILEREAD_PREFIX = "FRD";

        public override string ToString(CommandFormat format)
        {
            return base.ToString(format);
        }

    }
}
