using System;
using Valmebex.Logger.DeltaSeries.Fields;
using System.IO.Ports;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// TSU command whose single text field is rebuilt from TransmitType and PhoneNumber every time
    /// the command is turned into a string.
    /// </summary>
    public class TransmitSetUp : DeltaCommand
    {
        /// <summary>
        /// Gets or sets the type of this transmit setup. This member aids programming and facilitates the generation of the correct string
        /// </summary>
        public CommunicationMethod TransmitType { get; set; }
        /// <summary>
        /// This member holds the end destination. The end device. Eg Email Address for Email transfer.
        /// </summary>
        public string PhoneNumber { get; set; }
        public TransmitSetUp()
            : base("TSU", "#", "d")
        {
            Fields.Add(new FieldString());
        }
        /// <summary>
        /// SMS gives sms or sms:&lt;number&gt;, so PhoneNumber 555 gives #TSU=sms:555 in full
        /// format. FTP gives ftp. Auto and Local throw, and any other value leaves the field as it
        /// was.
        /// </summary>
        public override string ToString(CommandFormat format)
        {
            switch (TransmitType)
            {
                case CommunicationMethod.Auto:
                case CommunicationMethod.Local:
                    throw new NotSupportedException("Communications type not supported.");
                case CommunicationMethod.SMS:
                    (Fields[0] as FieldString).Value = "sms";
                    if (!string.IsNullOrEmpty(PhoneNumber))
                    {
                        var s = (Fields[0] as FieldString);
                        s.Value += ":" + PhoneNumber.ToString();
                    }
                    break;
                case CommunicationMethod.FTP:
                    (Fields[0] as FieldString).Value = "ftp";
                    break;
            }
            return base.ToString(format);
        }
    }
}
