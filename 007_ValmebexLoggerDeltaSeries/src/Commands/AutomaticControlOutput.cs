/*
 * Describes one automatic control output as the numbered ACO command with 13 positional fields.
 * These are an enable flag, a hex trigger channel ID, an event gate, window start and end times, a
 * sample interval, a quantity-threshold flag, the quantity, high and low thresholds, a deadband, a
 * debounce delay and a four-flag trigger mask. Every property getter casts the field at its index,
 * and every setter replaces that list entry outright. Through IVersionLimited, it reports a
 * minimum version equal to the waste-water version constant.
 */
using System;
using Valmebex.Logger.DeltaSeries.Fields;


namespace Valmebex.Logger.DeltaSeries.Commands
{
    [Serializable]
    public class AutomaticControlOutput : NumberedCommand, IVersionLimited
    {
        #region Properties
        public FieldFlag Enabled
        {
            get
            {
                return (FieldFlag)this.Fields[0];
            }
            set
            {
                // The setter replaces the field object rather than its value, so code still
                // holding the old field keeps an object detached from this command. The
                // replacement must be the matching field type, or the getter's cast fails.
                this.Fields[0] = value;
            }
        }

        public FieldHex TriggerChannelID
        {
            get
            {
                return (FieldHex)this.Fields[1];
            }
            set
            {
                this.Fields[1] = value;
            }
        }

        public FieldControlOutputEventGate EventGate
        {
            get
            {
                return (FieldControlOutputEventGate)this.Fields[2];
            }
            set
            {
                this.Fields[2] = value;
            }
        }

        public FieldDateTime WindowStart
        {
            get
            {
                return (FieldDateTime)this.Fields[3];
            }
            set
            {
                this.Fields[3] = value;
            }
        }

        public FieldDateTime WindowEnd
        {
            get
            {
                return (FieldDateTime)this.Fields[4];
            }
            set
            {
                this.Fields[4] = value;
            }
        }

        public FieldTimeInterval SampleInterval
        {
            get
            {
                return (FieldTimeInterval)this.Fields[5];
            }
            set
            {
                this.Fields[5] = value;
            }
        }

        public FieldFlag QuanitityThresholdFlag
        {
            get
            {
                return (FieldFlag)this.Fields[6];
            }
            set
            {
                this.Fields[6] = value;
            }
        }

        public FieldFloat Quantity
        {
            get
            {
                return (FieldFloat)this.Fields[7];
            }
            set
            {
                this.Fields[7] = value;
            }
        }

        public FieldFloat HighThreshold
        {
            get
            {
                return (FieldFloat)this.Fields[8];
            }
            set
            {
                this.Fields[8] = value;
            }
        }

        public FieldFloat LowThreshold
        {
            get
            {
                return (FieldFloat)this.Fields[9];
            }
            set
            {
                this.Fields[9] = value;
            }
        }

        public FieldFloat Deadband
        {
            get
            {
                return (FieldFloat)this.Fields[10];
            }
            set
            {
                this.Fields[10] = value;
            }
        }

        public FieldTimeInterval DebounceDelay
        {
            get
            {
                return (FieldTimeInterval)this.Fields[11];
            }
            set
            {
                this.Fields[11] = value;
            }
        }

        public FieldMultiFlag ThresholdTriggerMask
        {
            get
            {
                return (FieldMultiFlag)this.Fields[12];
            }
            set
            {
                this.Fields[12] = value;
            }
        }

        #endregion

        #region Construction
        /// <summary>
        /// A field initializer, so it is set before either constructor body runs; only a minimum is
        /// declared.
        /// </summary>
        private VersionInformation vi = new VersionInformation() { HasMin = true, MinVersion = DeltaLoggerConstants.WASTE_WATER_VERSION };
        /// <summary>
        /// Without an index, the output defaults to 0.
        /// </summary>
        public AutomaticControlOutput()
            : base("ACO", 0)
        {
            AddFields();
        }

        public AutomaticControlOutput(int outputIndex)
            : base("ACO", outputIndex)
        {
            AddFields();
        }

        private void AddFields()
        {
            // Clearing first keeps the count at exactly 13 if AddFields runs again, instead of
            // appending duplicates.
            if (this.Fields.Count > 0)
                this.Fields.Clear();

            this.Fields.Add(new FieldFlag());                                               // field0
            this.Fields.Add(new FieldHex());                                                // field1
            this.Fields.Add(new FieldControlOutputEventGate());                             // field2
            // The window start and end use the ShortTime display, unlike the date-plus-time pairs
            // in alarm messages.
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));        // field3
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));        // field4
            this.Fields.Add(new FieldTimeInterval());                                       // field5
            this.Fields.Add(new FieldFlag());                                               // field6
            this.Fields.Add(new FieldFloat());                                              // field7
            this.Fields.Add(new FieldFloat());                                              // field8
            this.Fields.Add(new FieldFloat());                                              // field9
            this.Fields.Add(new FieldFloat());                                              // field10
            this.Fields.Add(new FieldTimeInterval());                                       // field11
            this.Fields.Add(new FieldMultiFlag(4));                                           // field12
        }
        #endregion

        #region IVersionLimited Members

        /// <summary>
        /// Returns the same instance every time, so a caller that edits it changes this command's
        /// limits.
        /// </summary>
        public VersionInformation VersionInformation
        {
            get
            {
                return vi;
            }
        }

        #endregion
    }
}
