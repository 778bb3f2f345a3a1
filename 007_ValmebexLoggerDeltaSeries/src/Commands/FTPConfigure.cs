/*
 * Sets FTP connection details under the FTPC prefix as four fields in order: server URL, username,
 * password and a passive flag that starts true. The password is sent only when changed, and after
 * any parse its value is set to null.
 */
using Valmebex.Logger.DeltaSeries.Commands;
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using Valmebex.Logger.DeltaSeries.Fields;

    public class FTPConfigure : DeltaCommand
    {
        public FTPConfigure(string strSendPrefix, string strReceivePrefix) : base("FTPC", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldPassword());
            Fields.Add(new FieldFlag(true));
            Password.Priority = FieldPriority.OnlyWhenChanged;
            IsVolatile = false;
        }

        public FieldFlag PassiveFlag
        {
            get
            {
                return (FieldFlag) Fields[3];
            }
        }

        public FieldPassword Password
        {
            get
            {
                return (FieldPassword) Fields[2];
            }
        }

        public FieldString FTPServerUrl
        {
            get
            {
                return (FieldString) Fields[0];
            }
        }

        public FieldString Username
        {
            get
            {
                return (FieldString) Fields[1];
            }
        }

  protected override bool OnParse(string strCommand,out CommandFormatErrorReport error )
  {
      bool result = base.OnParse(strCommand, out error);
      // This happens whether or not the base parse succeeded, so a parsed reply never leaves a
      // password value behind; the base result is returned unchanged.
      this.Password.Value = null;
      return result;
  }
    }
}
