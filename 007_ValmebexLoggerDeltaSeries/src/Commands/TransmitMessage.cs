using System;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Implementation of Delta Command [MSG]
    /// </summary>
    public class TransmitMessage : DeltaCommand
    {
        /// <summary>
        /// Gets the destination contained within the TransmitMessage command.
        /// </summary>
        /// <remarks>
        /// <example>
        /// TransmitMessage msg = new TransmitMessage();
        /// msg.Destination.Value = "Blah";
        /// Console.WriteLine(msg.ToString()); // Prints:   #MSG=Blah,
        /// </example>
        /// </remarks>
        public FieldString Destination { get { return (FieldString)Fields[0]; } }
        /// <summary>
        /// Gets the message contained within the TransmitMessage command.
        /// </summary>
        public FieldString Message { get { return (FieldString)Fields[1]; } }
        /// <summary>
        /// Destination comes first, then the message, sent as #MSG=dest,text. When parsing, a comma
        /// in the message that is not preceded by $ starts a third piece, which is dropped because
        /// only two fields exist.
        /// </summary>
        public TransmitMessage(string strSendPrefix, string strReceivePrefix)
            : base("MSG", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
        }
    }
}
