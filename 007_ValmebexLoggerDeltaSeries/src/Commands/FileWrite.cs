/*
 * Builds the FWR command with the file path as its first, always-sent field and a single second
 * string field for the lines; the property setters replace the field objects themselves.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class FileWrite : DeltaCommand
    {
        #region Constructors

        public FileWrite(string strSendPrefix, string strReceivePrefix, string strFilePath)
            : base("FWR", strSendPrefix, strReceivePrefix)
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
