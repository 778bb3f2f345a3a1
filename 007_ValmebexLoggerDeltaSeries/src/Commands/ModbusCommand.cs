/*
 * Describes a MOD channel configuration: a log interval and nine flags, each at a fixed field
 * index. It overrides the ChannelConfigCommand properties that this channel type has no field for.
 * Each of those returns a fresh default object on every read, so code written against the base
 * class can read and assign them without touching Fields.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using System;

    using Valmebex.Logger.DeltaSeries.Fields;

    public class ModbusCommand: ChannelConfigCommand
    {
        #region 1.0 Members/Properties
        /// <summary>
        /// Index 0 is the log interval. Indexes 1 to 9 are the flags below, in constructor order.
        /// </summary>
        public override FieldTimeInterval LogInterval
        {
            get { return Fields[0] as FieldTimeInterval; }
        }
        public FieldFlag IsVelocityEnabled
        {
            get { return Fields[1] as FieldFlag; }
        }
        public FieldFlag IsFlowEnabled
        {
            get { return Fields[2] as FieldFlag; }
        }
        public FieldFlag IsCumulativeTotalEnabled
        {
            get { return Fields[3] as FieldFlag;}
        }
        public FieldFlag IsPressureEnabled
        {
            get { return Fields[4] as FieldFlag; }
        }
        public FieldFlag IsTemperatureEnabled
        {
            get { return Fields[5] as FieldFlag; }
        }
        public FieldFlag ForwardVolume
        {
            get { return Fields[6] as FieldFlag; }
        }
        public FieldFlag ReverseVolume
        {
            get { return Fields[7] as FieldFlag; }
        }
        public FieldFlag Flags
        {
            get { return Fields[8] as FieldFlag; }
        }
        public FieldFlag IsFTPEnabled
        {
            get { return Fields[9] as FieldFlag; }
        }

        #endregion 1.0 Members/Properties

        #region 2.0 Constructors

        /// <summary>
        /// The channel number and the command name MOD go to the base. The default prefixes are "#"
        /// and "d".
        /// </summary>
        public ModbusCommand(int channelnumber, string strSendPrefix = "#", string strReceivePrefix = "d"): base("MOD", channelnumber, strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
        }

        #endregion 2.0 Constructors

        #region Override Methods
        /*These Modbus Log channels dont have all of the attributes that the deltaseries commands have,
         *  in write operations where they are not implemented DO NOTHING. */
        public override FieldFlag Enabled
        {
            // A new instance is created per read, so a value assigned to it is lost at once and
            // two reads never return the same object.
            get { return new FieldFlag(); }
        }
        public override FieldFlag IsShadowChannel
        {
            get { return new FieldFlag(); }
        }
        public override FieldFlag MessagingEnabled
        {
            get { return new FieldFlag(); }
        }
        public override FieldTimeInterval SampleInterval
        {
            get { return new FieldTimeInterval(); }
        }
        public override FieldLoggingFunctionEnum ChannelDescriptionEnum
        {
            get { return new FieldLoggingFunctionEnum(); }
        }
        public override FieldTimeInterval MinMaxSampleInterval
        {
            get { return new FieldTimeInterval(); }
        }
        public override FieldTimeInterval SMSDataInterval
        {
            get { return new FieldTimeInterval(); }
        }
        public override FieldSMSMessageType SMSMessageType
        {
            // Built with MessageTypeCode.None, not with a parameterless constructor.
            get { return new FieldSMSMessageType(MessageTypeCode.None); }
        }
        public override FieldUnits UnitsEnum
        {
            get { return new FieldUnits(); }
        }
        #endregion


    }
}
