/*
 * Declares the field accessors that every channel configuration command must provide on top of a
 * numbered command: log, sample, min/max and SMS intervals, enable and messaging flags, SMS
 * message type, logging function, units and a shadow-channel flag.
 */
using Valmebex.Logger.DeltaSeries.Interfaces;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public abstract class ChannelConfigCommand : NumberedCommand
    {
        public abstract FieldTimeInterval LogInterval { get; }
        public abstract FieldTimeInterval SampleInterval { get; }
        public abstract FieldFlag Enabled { get; }
        public abstract FieldFlag MessagingEnabled { get; }
        public abstract FieldTimeInterval MinMaxSampleInterval { get; }
        public abstract FieldTimeInterval SMSDataInterval { get; } 
        public abstract FieldSMSMessageType SMSMessageType { get; }
        public abstract FieldLoggingFunctionEnum ChannelDescriptionEnum { get; }
        public abstract FieldUnits UnitsEnum { get; }
        public abstract FieldFlag IsShadowChannel { get; }

        public ChannelConfigCommand(string strCommandPrefix, int intNumber, string strSendPrefix, string strReceivePrefix)
            : base(strCommandPrefix, intNumber)
        {
        }
    }
}
