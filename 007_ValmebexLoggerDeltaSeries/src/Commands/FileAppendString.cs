/*
 * Builds the FAS command with two string fields in order, FilePath then Line, each exposed by a
 * property that casts Fields by position.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileAppendString : DeltaCommand
    {
        public FileAppendString(string strSendPrefix, string strReceivePrefix) :
            base("FAS", strSendPrefix, strReceivePrefix)
        {
            Fields.Add( new FieldString() );
            Fields.Add( new FieldString() );
        }

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
        }

        public FieldString Line
        {
            get { return (FieldString)Fields[1]; }
        }
    }
}
