/*
 * Builds the FDEL command with a single string field holding the file path; the FilePath setter
 * replaces that field object rather than its value.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileDelete : DeltaCommand
    {
        public FileDelete(string strSendPrefix, string strReceivePrefix) :
            base("FDEL", strSendPrefix, strReceivePrefix)
        {
            Fields.Add( new FieldString() );
        }

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
            set { Fields[0] = value; }
        }
    }
}
