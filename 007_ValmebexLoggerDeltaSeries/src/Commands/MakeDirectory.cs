/*
 * Carries one string field, the directory path, for the MKDIR command.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using Fields;

    public class MakeDirectory : DeltaCommand
    {
        public FieldString DirectoryPath
        {
            get { return Fields[0] as FieldString; }
            // The setter replaces the field object in the list, not just its value.
            set { Fields[0] = value; }
        }

        public MakeDirectory(string strSendPrefix, string strReceivePrefix) : base("MKDIR", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldString());
        }
    }
}
