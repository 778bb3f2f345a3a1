/*
 * Declares the FRL command with three fields in order, a file path string, a 16-bit line number
 * and a line string, each exposed by a property that casts Fields by position.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileReadLine : DeltaCommand
    {
        public FileReadLine(string strSendPrefix, string strReceivePrefix) :
            base("FRL", strSendPrefix, strReceivePrefix)
        {
            Fields.Add( new FieldString() );
            // LineNumber is unsigned 16-bit, so it ranges from 0 to 65535.
            Fields.Add( new FieldUInt16() );
            Fields.Add( new FieldString() );
        }

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
        }

        public FieldUInt16 LineNumber
        {
            get { return (FieldUInt16)Fields[1]; }
        }

        public FieldString Line
        {
            get { return (FieldString)Fields[2]; }
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            throw new Exception("Needs custom parsing for File Read Command.");
        }

        public override string ToString(CommandFormat changesOnly)
        {
            throw new Exception("Needs custom ToString for File Read Command. Might not need changing but needs checking!");
        }
    }
}
