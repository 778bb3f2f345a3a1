/*
 * Defines the message shapes handed to sending code. An FTP message carries text and raw bytes
 * plus routing and type fields, and SMS messages are addressed to a PhoneNumber with content typed
 * as bytes or text. FTPMessage and SMSMessage<T_Data> each hide the base Content with a typed
 * property that casts the stored object, and SMSMessage keeps its PhoneNumber in the base
 * Destination. SendMessagesArgs snapshots a batch of messages into an array, and
 * MessageFailDescription pairs an index with a failure reason.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    public class FTPMessage : MessageBase
    {
        public enum FtpDataType
        {
            LoggedData,
            AlarmData,
            AlarmClearData,
            CommandData,
            Unknown
        }        

        public List<string> Details { get; set; }

        public string SerialNumber { get; private set; }

        public string Source { get; private set; }
        /// <summary>
        /// Hides the base Destination. Because of the cast, a non-string value stored through the
        /// base type throws InvalidCastException when read here.
        /// </summary>
        public new string Destination
        {
            get { return (string)base.Destination; }
            private set { base.Destination = value; }
        }
        public new string Content
        {
            get { return (string)base.Content; }
            private set { base.Content = value; }
        }

        public byte[] ByteContent { get; private set; }

        public string LoggerType { get; private set; }
        public FtpDataType DataType { get; private set; }
        public string AlarmPrefix { get; private set; }

        public int Size
        {
            get { return ByteContent.Length; }
        }

        /// <summary>
        /// Stores the text as Content and its UTF-8 bytes as ByteContent. The chained call receives
        /// null bytes, so it skips its own decoding; it marks the message as CommandData and leaves
        /// source, destination and prefix empty.
        /// </summary>
        public FTPMessage(string serialNumber, string message, string loggertype) : this(serialNumber, null, loggertype, FtpDataType.CommandData, "", "", "") 
        { Content = message; ByteContent = ASCIIEncoding.UTF8.GetBytes(message); }

        /// <summary>
        /// With null bytes, Content and ByteContent are not assigned here, and Size then throws
        /// NullReferenceException.
        /// </summary>
        public FTPMessage(string serialNumber, byte[] message, string loggertype, FtpDataType dataType, string source, string destination, string alarmPrefix)
        {
            if (message != null)
            {
                this.Content = ASCIIEncoding.UTF8.GetString(message);
                this.ByteContent = message;
            }

            this.SerialNumber = serialNumber;
            this.Destination = destination;
            this.Source = source;
            this.LoggerType = loggertype;
            this.DataType = dataType;
            this.AlarmPrefix = alarmPrefix;
        }
    }

    public class SendMessagesArgs<TMessageType> where TMessageType : MessageBase
    {
        public TMessageType[] Messages { get; private set; }

        public SendMessagesArgs(IEnumerable<TMessageType> messages)
        {
            // Copies the sequence once, so later changes to the source collection do not alter
            // Messages.
            List<TMessageType> list = new List<TMessageType>(messages);
            Messages = list.ToArray();
        }
    }

    public class MessageFailDescription
    {
        public int Index { get; private set; }
        public MessageFailReason Reason { get; private set; }

        public MessageFailDescription(int index, MessageFailReason reason)
        {
            Index = index;
            Reason = reason;
        }

    }

    /// <summary> Message class that stores the header of the contents of
    /// a SMS, EmailSMS or email message. </summary>
    public abstract class SMSMessage : MessageBase
    {
        public PhoneNumber PhoneNumber
        {
            // Reads back the Destination that the constructor set, cast to PhoneNumber.
            get { return (PhoneNumber)Destination; }
        }

        public SMSMessage(PhoneNumber phonenumber)
        {
            Destination = phonenumber;
        }
    }

    public abstract class SMSMessage<T_Data> : SMSMessage
    {
        public new T_Data Content 
        { 
            get { return (T_Data)base.Content; } 
            set { base.Content = value; }
        }

        public SMSMessage(PhoneNumber phoneNumber)
            : base(phoneNumber)
        { }
    }

    public class SMSBinaryMessage : SMSMessage<byte[]>
    {
        public SMSBinaryMessage(PhoneNumber phoneNumber, byte[] message) : base(phoneNumber)
        {
            this.Content = message;
        }
        public SMSBinaryMessage(string phoneNumber, byte[] message) : this(new PhoneNumber(phoneNumber), message) { }
    }

    public class SMSTextMessage : SMSMessage<string>
    {
        public SMSTextMessage(PhoneNumber phoneNumber, string message) : base(phoneNumber) 
        {
            this.Content = message;
        }

        public SMSTextMessage(string phoneNumber, string message) : this(new PhoneNumber(phoneNumber), message) { }
    }
}
