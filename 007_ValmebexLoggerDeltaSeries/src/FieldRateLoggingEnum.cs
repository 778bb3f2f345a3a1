/*
 * Packs two settings into one byte: bits 0–1 hold the logging rate and bit 2 holds the volume
 * logging flag. Each property setter rebuilds the whole byte through SetValue and reads the other
 * setting's current value, so that setting is kept.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using System.Diagnostics;

namespace Valmebex.Logger.DeltaSeries
{
    public class FieldRateLoggingEnum : FieldUInt8
    {
        public RateLoggingEnum RateOfLogging
        {
            get
            {
                // The mask 0x03 keeps only the rate bits. For example, a byte of 5 gives rate 1.
                return (RateLoggingEnum)(Value & 0x03);
            }
            set
            {
                SetValue(AllowVolumeLogging, value);
              
            }
        }

        public bool AllowVolumeLogging
        {
            get
            {
                return ((Value & 0x04) == 0x04);
            }
            set
            {
                SetValue(value, RateOfLogging);
            }
        }

        public FieldRateLoggingEnum()
        {
        }

        public FieldRateLoggingEnum(RateLoggingEnum defaultValue, bool allowVolumeLogging)
        {
            SetValue(allowVolumeLogging, defaultValue);
        }

        private void SetValue(bool allowVolumeLogging, RateLoggingEnum loggingRate)
        {
            // Volume logging with the Cumulative rate is refused, but only in debug builds.
            Debug.Assert(loggingRate != RateLoggingEnum.Cumulative | !allowVolumeLogging, "Cannot set cumulative and volume logging");
            byte newValue = (byte)(allowVolumeLogging ? 4 : 0);
            // With volume logging on and a rate whose value is 1, the result is 4 | 1 = 5.
            newValue |= (byte)loggingRate;
            Value = newValue;
        }
    }
}
