/*
 * Builds the FWS command that Extras and HostBlock use for writes. The file path is the first,
 * always-sent field, and the second field holds the whole text, whose lines those callers join
 * with CRLF. Its setters replace field objects, not values.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileWriteString : DeltaCommand
    {
        #region Constructors

        public FileWriteString(string strSendPrefix, string strReceivePrefix, string strFilePath)
            : base("FWS", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldString(strFilePath));
            Fields.Add(new FieldString());
            FilePath.Priority = FieldPriority.Always;
        }

        #endregion

        #region Public Properties

        public FieldString FilePath
        {
            get { return (FieldString)Fields[0]; }
            set { Fields[0] = value; }
        }

        public FieldString Lines
        {
            get { return (FieldString)Fields[1]; }
            set { Fields[1] = value; }
        }
        #endregion
    }
}
