/*
 * Parses the read-only LI response into fifteen fields exposed as typed properties, then derives
 * CanCompressMessages from the parsed channel information. Every field property reads Fields by a
 * fixed index, so all of them depend on the order used in the constructor.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using Fields;

    /// <summary>
    /// Holds the parsed instrument information returned from the query of the "LI" command
    /// </summary>
    public class LoggerInformation : DeltaCommand
    {
        #region Members

        public FieldString              LoggerType          { get { return Fields[0] as FieldString; } }           
        public FieldFloat               PressureRating      { get { return Fields[1] as FieldFloat; } }
        public FieldFlag                HasModem            { get { return Fields[2] as FieldFlag; }}
        public FieldString              ApplicationVersion  { get { return Fields[3] as FieldString; } }
        public FieldString              BootLoaderVersion   { get { return Fields[4] as FieldString; } }
        public FieldString              SensorPICVersion    { get { return Fields[5] as FieldString; } }
        public FieldString              SerialNumber        { get { return Fields[6] as FieldString; } }
        public FieldInt16               DigitalChannels     { get { return Fields[7] as FieldInt16; } }
        public FieldAnalogChanDescCollection AnalogueChannels    { get { return Fields[8] as FieldAnalogChanDescCollection; } }
        public FieldUInt8               LoggerMaxChannels   { get { return Fields[9] as FieldUInt8; } }
        public FieldString              FileSystemCapacity  { get { return Fields[10] as FieldString; } }
        /// <summary>
        /// Index 11 has no property. The UInt8 added at that position in the constructor is parsed
        /// but not exposed, so this property reads index 12.
        /// </summary>
        public FieldWiringOptions       WiringOptions       { get { return Fields[12] as FieldWiringOptions; } }
        public FieldEcoFlag             EcoFlag             { get { return Fields[13] as FieldEcoFlag; } }
        public FieldInt32               ControlOutputCount  { get { return Fields[14] as FieldInt32; } }
        bool m_CanCompressMessages = false;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool CanCompressMessages
        {
            get { return m_CanCompressMessages; }
            set { m_CanCompressMessages = value; NotifyPropertyChanged("CanCompressMessages"); }
        }

        #endregion

        #region Constructors

        public LoggerInformation(string strSendPrefix = "#", string strReceivePrefix = "d") : base("LI", strSendPrefix, strReceivePrefix)
        {
            IsReadOnly = true;
            
            // Fields are added in response order. Changing this list moves every index used by the
            // properties above.
            Fields.Add(new FieldString());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFlag(true));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldInt16((short)0));
            Fields.Add(new FieldAnalogChanDescCollection());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldString());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldWiringOptions());
            Fields.Add(new FieldEcoFlag());
            Fields.Add(new FieldInt32());

            IsVolatile = false;
        }

        #endregion

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // The base result is kept but not checked. CanCompressMessages is recalculated even
            // when parsing failed, from whatever the fields then hold.
            bool result = base.OnParse(strCommand, out error);

            // True only when at least one digital channel is reported and the analogue list is
            // non-empty; it then follows IsInternal of the first analogue channel. For example, 2
            // digital channels and an internal first analogue channel give true, while 0 digital
            // channels give false whatever the analogue list holds.
            if (DigitalChannels.Value > 0 && AnalogueChannels.Channels.Count > 0)
            {
                CanCompressMessages = AnalogueChannels.Channels[0].IsInternal;
            }
            else
                CanCompressMessages = false;
            
                return result;
        }
    }
}
