/*
 * Builds the ALM channel command from thirteen positional fields and exposes each one through a
 * typed property bound to a fixed index. DeadbandValue presents one width whatever the active
 * profile is. Fixed-width profiles keep it in Deadband, Static and Dynamic profiles keep it in
 * ProfileAlarmWidth, and the other field is zeroed. When ProfileWidthFlag is set, the width is a
 * percentage: it is stored divided by 100, shown multiplied by 100, and its limits narrow to
 * 0..100. Two ValueChanged handlers keep these fields consistent when the profile or the
 * percentage flag is changed outside parsing.
 */
using System;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AlarmFunction : ChannelIndexCommand
    {

        public AlarmFunction(ChannelIndex channelIndex)
            : base("ALM", channelIndex)
        {
            // The order of these additions is the command's field order. It must match the indexes
            // the properties below read, from Enabled at 0 through ProfileWidthFlag at 12.
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldTimeInterval());
            Fields.Add(new FieldMultiFlag(3));
            Fields.Add(new FieldMultiFlag(3));
            Fields.Add(new FieldMultiFlag(3));
            Fields.Add(new FieldMultiFlag(3));
            Fields.Add(new FieldProfileType());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFlag());

            // Subscribed only after the fields are added, because these properties read Fields[10]
            // and Fields[12].
            ProfileAlarmFlag.ValueChanged += new Field<Valmebex.Logger.DeltaSeries.ProfileFlagType>.ValueChangedDelegate(ProfileAlarmFlag_ValueChanged);
            ProfileWidthFlag.ValueChanged += new Field<Boolean?>.ValueChangedDelegate(ProfileWidthFlag_ValueChanged);
        }

        /// <summary>
        /// These are the limits for percentage mode, and the DEADBAND pair is used otherwise.
        /// ProfileWidthFlag_ValueChanged copies one pair or the other into DeadbandMax and
        /// DeadbandMin.
        /// </summary>
        private static readonly float PERCENTAGE_MAX = 100;
        private static readonly float PERCENTAGE_MIN = 0;
        private static readonly float DEADBAND_MAX = 1000000;
        private static readonly float DEADBAND_MIN = 0;

        public FieldFlag Enabled
        {
            get
            {
                return (FieldFlag)Fields[0];
            }
            set
            {
                Fields[0] = value;
            }
        }
        public FieldTimeInterval SampleInterval
        {
            get
            {
                return (FieldTimeInterval)Fields[1];
            }
            set
            {
                Fields[1] = value;
            }
        }
        public FieldFloat HighThreshold
        {
            get
            {
                return (FieldFloat)Fields[2];
            }
            set
            {
                Fields[2] = value;
            }
        }
        public FieldFloat LowThreshold
        {
            get
            {
                return (FieldFloat)Fields[3];
            }
            set
            {
                Fields[3] = value;
            }
        }
        public FieldFloat Deadband
        {
            get
            {
                return (FieldFloat)Fields[4];
            }
            private set
            {
                Fields[4] = value;
            }
        }
        public FieldTimeInterval DebounceDelay
        {
            get
            {
                return (FieldTimeInterval)Fields[5];
            }
            set
            {
                Fields[5] = value;
            }
        }
        public FieldMultiFlag HighAlarmEnableMask
        {
            get
            {
                return (FieldMultiFlag)Fields[6];
            }
            set
            {
                Fields[6] = value;
            }
        }
        public FieldMultiFlag HighAlarmClearMask
        {
            get
            {
                return (FieldMultiFlag)Fields[7];
            }
            set
            {
                Fields[7] = value;
            }
        }
        public FieldMultiFlag LowAlarmEnableMask
        {
            get
            {
                return (FieldMultiFlag)Fields[8];
            }
            set
            {
                Fields[8] = value;
            }
        }
        public FieldMultiFlag LowAlarmClearMask
        {
            get
            {
                return (FieldMultiFlag)Fields[9];
            }
            set
            {
                Fields[9] = value;
            }
        }
        public FieldProfileType ProfileAlarmFlag
        {
            get
            {
                return (FieldProfileType)Fields[10];
            }
            set
            {
                Fields[10] = value;
            }
        }
        public FieldFloat ProfileAlarmWidth
        {
            get
            {
                return (FieldFloat)Fields[11];
            }
            set
            {
                Fields[11] = value;
            }
        }
        public FieldFlag ProfileWidthFlag
        {
            get
            {
                return (FieldFlag)Fields[12];
            }
            private set
            {
                Fields[12] = value;
            }
        }

        /// <summary>
        /// Current upper limit used by CoerceDeadBandValue. It starts at the absolute limit and is
        /// swapped to 100 when percentage mode is turned on.
        /// </summary>
        float m_DeadbandMax = DEADBAND_MAX;

        /// <summary>
        /// DeadbandMin and DeadbandMax raise change notifications so that bound limits update when
        /// percentage mode toggles.
        /// </summary>
        public float DeadbandMin
        {
            get { return m_DeadbandMin; }
            set
            {
                m_DeadbandMin = value; 
                NotifyPropertyChanged("DeadBandMin"); 
            }
        }

        float m_DeadbandMin = DEADBAND_MIN;

        public float DeadbandMax
        {
            get { return m_DeadbandMax; }
            set
            {
                m_DeadbandMax = value;
                NotifyPropertyChanged("DeadBandMax"); 
            }
        }

        /// <summary>
        /// The width as the user sees it, read from Deadband or ProfileAlarmWidth depending on the
        /// profile. The default label sends any unlisted profile to Deadband.
        /// </summary>
        public float DeadbandValue
        {
            get
            {
                float val = 0;
                switch (ProfileAlarmFlag.Value)
                {
                    case ProfileFlagType.FixedWidth:
                    case ProfileFlagType.FixedWidthWithClosedCurve:
                    case ProfileFlagType.FixedWidthWithOpenCurve:
                    default:
                        val = Deadband.Value;
                        break;
                    case ProfileFlagType.Static:
                    case ProfileFlagType.Dynamic:
                        val = ProfileAlarmWidth.Value;
                        break;
                }

                // In percentage mode the stored value is a fraction, so a stored 0.25 reads as 25.
                if (ProfileWidthFlag.Value.Value)
                    return val * 100;

                return val; 
            }
            set
            {
                // The displayed value is clamped first and then scaled. With limits 0..100,
                // setting 150 clamps to 100 and stores 1. Outside percentage mode there is no
                // clamping and no scaling.
                float val = CoerceDeadBandValue(value); 
                if (ProfileWidthFlag.Value.Value)
                    val = val / 100; 

                switch (ProfileAlarmFlag.Value)
                {
                    case ProfileFlagType.FixedWidth:
                    case ProfileFlagType.FixedWidthWithClosedCurve:
                    case ProfileFlagType.FixedWidthWithOpenCurve:
                    default:
                        // After a set, only the width field that matches the active profile holds
                        // a non-zero value.
                        Deadband.Value = CoerceDeadBandValue(val);
                        ProfileAlarmWidth.Value = 0;
                        break;
                    case ProfileFlagType.Static:
                    case ProfileFlagType.Dynamic:
                        ProfileAlarmWidth.Value = CoerceDeadBandValue(val);
                        Deadband.Value = 0;
                        break;
                }
                NotifyPropertyChanged("DeadbandValue");
            }
        }

        /// <summary>
        /// Clamping applies only in percentage mode, and compares the given value against the min
        /// and max limits.
        /// </summary>
        private float CoerceDeadBandValue(float val)
        {
            if (ProfileWidthFlag.Value.Value)
            {
                if (val > DeadbandMax)
                    return DeadbandMax;
                if (val < DeadbandMin)
                    return DeadbandMin;
            }
            return val;
        }

        private void ProfileWidthFlag_ValueChanged(object sender, ValueChangedEventsArgs<Boolean?> e)
        {
            if (!e.IsParsing)
            {
                // Turning percentage on: the getter already multiplies by 100 under the new flag,
                // so dividing by 100 keeps the shown number. For example, an absolute 50 reads as
                // 5000, becomes 50, and is stored as 0.5. The limits then narrow to 0..100.
                if (e.NewValue.Value)
                {
                    DeadbandValue = DeadbandValue / 100;
                    DeadbandMax = PERCENTAGE_MAX; 
                    DeadbandMin = PERCENTAGE_MIN;
                }
                else
                {
                    // Turning percentage off: the getter no longer scales, so multiplying by 100
                    // keeps the number. For example, a stored 0.5 reads as 0.5 and is stored as
                    // 50.
                    DeadbandMax = DEADBAND_MAX;
                    DeadbandMin = DEADBAND_MIN;
                    DeadbandValue = DeadbandValue * 100;
                }
                // Re-applies the current limits through the setter, so in percentage mode a value
                // above 100 is pulled down to 100.
                DeadbandValue = CoerceDeadBandValue(DeadbandValue);
            }
        }

        /// <summary>
        /// Moves the current width to the field the new profile uses and zeroes the other. Changes
        /// from parsing are skipped so that values loaded from the device are kept.
        /// </summary>
        private void ProfileAlarmFlag_ValueChanged(object sender, ValueChangedEventsArgs<ProfileFlagType> e)
        {
            if (!e.IsParsing)
            switch (e.NewValue)
            {
                case ProfileFlagType.FixedWidth:
                case ProfileFlagType.FixedWidthWithClosedCurve:
                case ProfileFlagType.FixedWidthWithOpenCurve:
                default:
                    Deadband.Value = ProfileAlarmWidth.Value;
                    ProfileAlarmWidth.Value = 0;
                    break;
                case ProfileFlagType.Static:
                case ProfileFlagType.Dynamic:
                    ProfileAlarmWidth.Value = Deadband.Value;
                    Deadband.Value = 0;
                    break;
            }

            // Raised even during parsing, because the IsParsing check covers only the switch.
            NotifyPropertyChanged("DeadbandValue");

        }


    }
}
