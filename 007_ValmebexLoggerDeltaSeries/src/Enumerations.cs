using Valmebex.Logger.DeltaSeries.Commands;
using System;
namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// The layout of the digital channels.
    /// For a 4 channel logger a digital sensor will only be on one layout,
    /// for an 8+ channel logger a digital sensor may be on two layouts.
    /// </summary>
    public enum DigitalChannelLayout
    {
        /// <summary>
        /// Uni-directional meters using only A.
        /// </summary>
        [System.ComponentModel.Description("Single Uni-Directional")]
        SingleUniDirectional = 0,

        /// <summary>
        /// Bi-directional meters using both A and B inputs.
        /// </summary>
        [System.ComponentModel.Description("Single Bi-Directional")]
        SingleBiDirectional,

        /// <summary>
        /// Two meters using both A inputs.
        /// </summary>
        [System.ComponentModel.Description("Two Uni-Directionals")]
        TwoUniDirectional,

        /// <summary>
        /// Event logging on A only.
        /// </summary>
        [System.ComponentModel.Description("SingleEventLogging")] // Items not shown in the combo box
        SingleEventLogging,

        /// <summary>
        /// Event logging on A and B.
        /// </summary>
        [System.ComponentModel.Description("DualEventLogging")] // Items not shown in the combo box
        DualEventLogging,
        
        /// <summary>
        /// Uni-directional meter on A and Event logging on B
        /// </summary>
        [System.ComponentModel.Description("Uni-Directional and Event Logging")] // Items not shown in the combo box
        UniDirectionalandEventLogging,

        /// <summary>
        /// None a digital channel, used to bail out of having a sensor on a layout.
        /// </summary>
        [System.ComponentModel.Description("None")] // Items not shown in the combo box
        None,
    }

    /// <summary>
    /// Bits combine per input. For example, 5 means rising edges on both A and B.
    /// </summary>
    [Flags]
    public enum DigitalEventType
    {
        None = 0,
        RisingEdgeA = 1,
        FallingEdgeA = 2,
        RisingEdgeB = 4,
        FallingEdgeB = 8
    }
    /// <summary>
    /// The type of a logger channel.
    /// </summary>
    public enum ChannelType
    {
        Digital = 0,
        /// <summary>
        /// The values step by 64. Keep them unchanged if they are combined with other bits.
        /// </summary>
        Analogue = 64,
        Serial = 128,
        Modbus = 192
    };

    /// <summary>
    /// Represents the different logging function types
    /// </summary>
    public enum LoggedDataType
    {
        Regular = 0,
        ControlOutput
    }

    /// <summary>
    /// Possible states of a digital sensor
    /// </summary>
    public enum DigitalSensorType : byte
    {
        None = 0,
        ForwardA,
        ForwardAForwardB,
        ForwardAReverseB,
        BothAReverseB,
        PulsesADirectionB,
        PulsesAInverseB,
        /// <summary>
        /// Last: every sensor type up to it leaves input A free for events, those below it input B.
        /// </summary>
        Simple
    }

    /// <summary>
    /// Possible states of an analogue sensor
    /// </summary>
    public enum AnalogueSensorTypes : byte
    {
        NoSensor = 0,
        MilliVolts,
        Voltage0To2,
        Voltage0To5,
        Voltage0To10,
        CurrentTransducer
    }

    /// <summary>
    /// Possible states of a serial sensor
    /// </summary>
    public enum SerialSensorTypes : byte
    {
        /// <summary>
        /// These start at 21, so a cast from a small byte will not name a valid member.
        /// </summary>
        RainfallGuage = 21,
        ClampIndependent = 22,
        ClampSystem = 23,
        DopplerSensor = 24
    }

    public enum ExtendedEventSensorType
    {
        Derived = 0,
        CumulativePerEvent = 1,
        ChangeOfStateIndependant = 2,
        ChangeOfStateSystem = 3
    }

    /// <summary>
    /// Despite Flags, None is 255, so it tests as containing every other flag. InternalPressure
    /// (80) shares no bits with the others.
    /// </summary>
    [Flags]
    public enum AnalogueChannelCapability
    {
        InternalPressure = 80, // Same as development notes
        Current = 4, // Same as development notes
        Voltage = 2, // Same as development notes
        MilliVolt = 1, // This is a fake as development notes says 3 for mV and Voltage,
        /// <summary>
        /// A HasFlag check against None is true for any value whose set bits fall within 255.
        /// </summary>
        None = 255
    }

    public enum CommsStatus
    {
        Local = 0,
        Remote
    }

    public enum SubChannel
    {
        A = 0,
        B,
        None
    }

    public enum ProfileFlagType
    {
        FixedWidth = 0,
        Profile = 1,
        Envelope = 2,
        FixedWidthWithClosedCurve = 3,
        FixedWidthWithOpenCurve = 4,
        Static = 5,
        Dynamic = 6
    }

    public enum RateLoggingEnum
    {
        Cumulative = 0,
        UnitsPerSecond = 1,
        UnitsPerMinute = 2,
        UnitsPerHour = 3
    }

    #region EnumsFromUMLDocuments

    public enum ErrorCode
    {
        /// <summary>
        /// Codes start at 1 and count up by declaration order. Inserting a member shifts every
        /// later code.
        /// </summary>
        NO_HASH = 1,
        NO_PARAMETERS,
        INVALID_VALUE,
        VALUE_OUT_OF_RANGE,
        WRONG_SEPARATOR,        
        INVALID_DATE,
        INVALID_DESTINATION,
        INVALID_CHANNEL_NUMBER,
        INVALID_WORKING_DIRECTORY,
        FILE_OR_DIRECTORY_NOT_FOUND,
        FILE_DELETE_FAILED,
        INVALID_FILENAME,
        FILE_READ_LINE_FAILED,
        FILE_WRITE_FAILED,
        FAILED_TO_CREATE_DIRECTORY,
        FAILED_TO_REMOVE_DIRECTORY,
        INVALID_CHARACTER,
        UNRECOGNISED_COMMAND,
        COMMAND_TOO_LONG,
        CMD_ERR_MODEM_OFF,
        READ_CAL_FAILED,
        REQUIRES_USB,
        SCRIPT_IN_PROGRESS,
        TEST_IN_PROGRESS,
        /// <summary>
        /// Fixed at 255, outside the sequential range.
        /// </summary>
        ERR_INTERNAL = 255
    }

    [Flags]
    public enum EventType
    {
        None = 0,
        /// <summary>
        /// The bits combine: 3 means both edges.
        /// </summary>
        RisingEdge = 1 << 0,
        FallingEdge = 1 << 1
    }

    /// <summary>
    /// For a command at the end of an informal Script (Not Formal or protected by CRC)
    /// this determines how data is to be sent and how it is to be interpreted.
    /// </summary>
    public enum ControlOutputDataType
    {
        /// <summary>
        /// Immediate Flow using accurate times.
        /// Sends Every 30 seconds with 4 digit time.
        /// </summary>
        Immediate = 0x00, 

        /// <summary>
        /// Transmitted at Quantity interval.
        /// First report at 0 TotalisedReport
        /// Second just after second interval registers
        /// Third 500ms before Third interval registers
        /// exmaple INSTANT_FLOW(1,1,1,8,4,*,L,40,32)
        /// resolution of Signal C1 corrected to L.
        /// C2		C3		C4	                T1	T2	T3	  Fixed	
        /// ...\F*LE1P67F	17006	TR19241117	EF62	AFDA	EF74	03	0xFFFF
        /// ...\F*LE1P67F	17712	TR19242324	EF62	AFDA	EF74	03	0xFFFF
        /// ...\F*LE1P67F	18004	TR19243530	EF62	AFDA	EF6C	0B	000A
        /// </summary>
        Quantity, 

        /// <summary>
        /// Transmitted at interval given. 
        /// Fixed value of interval in seconds.
        /// exmaple INSTANT_FLOW(1,1,1,8,4,*,L,4,32)
        /// resolution of Signal C1 corrected to L.
        /// C2		C3		C4	                T1	T2	T3	  Fixed	DeltaHz
        /// F*LE5P67F	70008	TR19491213	EF74	EF7A	EF80	00	0196	434
        /// F*LE5P67F	70038	TR19491258	EF74	EF7C	EF80	00	0106	462
        /// F*LE5P67F	70090	TR19492000	EF74	EF7A	EF84	00	017E	366
        /// </summary>
        Timed,


        /// <summary>
        /// For Event Detection, will cause an interrupt on Signal C1
        /// Fixed start of between 1 and 5 seconds depending on interupt depth
        /// exmaple EVENT_DETECT(1,0,1,32,1,+,ft,&lt;680,&gt;692)
        /// resolution of Signal C1 corrected to L.
        /// C2		C3		C4	                T1	T2	T3	  Fixed	
        /// ...\F*LE5P67F	72078	TR19514730	EF62	AFDC	EF7A	02	0bA6
        /// ...\F*LE5P67F	72530	TR19515242	EFA3	AFDE	EFA8	03	087A
        /// ...\F*LE5P67F	72286	TR19514753	EFDF	AFE0	EFE3	03	13A3
        /// ...\F*LE5P67F	72794	TR19515300	F003	B31A	F006	5E	1C19
        /// </summary>
        EnterHighThreshold,
        /*Event next signal is the Interrupt on a*/
        EnterLowThreshold,
        /*Regular after entering low threshold*/
        ClearHighThreshold,
        /*Event next is height dropped below*/
        ClearLowThreshold,

        /// <summary>
        /// Regular bounced like immediate but on time intervals and
        /// starts immidiatly after VALVE_CLOSE
        /// </summary>
        Regular,
    }

    #endregion

    /// <summary>
    /// Logging and sampling intervals the logger knows, in rising order of duration;
    /// TimeIntervalClass.ToTimeSpan gives each one's length.
    /// </summary>
    public enum TimeInterval
    {
        OFF = 0,
        FIVE_MS, TEN_MS, TWENTY_MS, FIFTY_MS, ONE_HUNDRED_MS, TWO_HUNDRED_MS, FIVE_HUNDRED_MS,
        ONE_SEC, TWO_SEC, THREE_SEC, FIVE_SEC, TEN_SEC, FIFTEEN_SEC, TWENTY_SEC, THIRTY_SEC,
        ONE_MIN, TWO_MIN, THREE_MIN, FIVE_MIN, TEN_MIN, FIFTEEN_MIN, TWENTY_MIN, THIRTY_MIN,
        ONE_HOUR, TWO_HOUR, THREE_HOUR, FOUR_HOUR, SIX_HOUR, EIGHT_HOUR, TWELVE_HOUR, TWENTYFOUR_HOUR
    }

    /// <summary>
    /// Kinds of alarm profile, each with its own command prefix (AP, AEH, AEL).
    /// </summary>
    public enum ProfileType
    {
        AlarmProfile = 0,
        HighEnvelopeProfile,
        LowEnvelopeProfile
    }

    /// <summary>
    /// State of a signal strength test; each is sent as one character.
    /// </summary>
    public enum SignalStatus
    {
        Waiting = 'W',
        Running = 'R',
        Finished = 'F',
        Aborted = 'A'
    }

    /// <summary>
    /// Wiring option of a logger, sent as one character (the enum value is that character).
    /// </summary>
    public enum WiringOptions
    {
    }

    /// <summary>
    /// Logger family a firmware package is for.
    /// </summary>
    public enum LoggerFirmwareType
    {
    }

    /// <summary>
    /// A command read from or written to a file on the logger's file system.
    /// </summary>
    public interface IFileSystemCommand
    {
        string FilePath { get; }
    }
}
