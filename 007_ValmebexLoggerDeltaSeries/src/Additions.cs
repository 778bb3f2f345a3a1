namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// Chooses the encoding of a 21-bit value, either hex text or raw ASCII bytes, matching the two
    /// encoders in DeltaFile.
    /// </summary>
    public enum Float21DataType { HexCharacters, ASCIICharacter}

    public enum CommissioningModeState { OFF = 0, ON = 1, FREIGHTMODE = 2 }
    
    public enum ConfigState { Fresh = 0, Associated = 1 }

    /// <summary>
    /// Values for software communication level.
    /// </summary>
    public enum CommunicationMethod { Auto = 0, FTP = 1, SMS = 2, Local = 3 }

    /// <summary>
    /// Message type codes of logger reports.
    /// </summary>
    public enum MessageTypeCode 
    { 
        None = 0,
        /// <summary>
        /// These are fixed report codes, not a sequence, so new members need explicit values.
        /// </summary>
        Generic_10bit_report = 0xF2,
        Flow_10bit_report = 0xF3,
        Flow_Pres_Compressed_report = 0xFC
    }


    /// <summary>
    /// For items that only apply to some logger versions.
    /// </summary>
    public interface IVersionLimited
    {
        VersionInformation VersionInformation { get; }
    }
}
