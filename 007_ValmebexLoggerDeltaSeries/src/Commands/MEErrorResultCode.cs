/*
 * Parses a modem error reply into a single message field.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using System;

    using Valmebex.Logger.DeltaSeries.Fields;

    /// <summary>
    /// Handles the CME ERROR response from the modem
    /// </summary>
    public class MEErrorResultCode : DeltaCommand
    {
        const string PREFIX = "+";
        const string COMMAND_NAME = "CME ERROR";

        public FieldString Message
        {
            get { return Fields[0] as FieldString; }
        }

        /// <summary>
        /// Uses "+" as both the send prefix and the receive prefix.
        /// </summary>
        public MEErrorResultCode() : this("+", "+")
        {
            
        }

        public MEErrorResultCode(string strSendPrefix, string strReceivePrefix) : base(COMMAND_NAME, strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldString());
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // Every colon becomes an equals sign, including any inside the message. For example,
            // "+CME ERROR: 10" reaches the base parse as "+CME ERROR= 10".
            strCommand = strCommand.Replace(":","=");
            return base.OnParse(strCommand, out error);
        }
    }
}
