/*
 * Describes the "*" line that closes a data block. It carries the block's minimum and maximum
 * values with their times, a totaliser and its units, two battery voltages and a signal string.
 * The constructor appends fields in wire order, and each read-only property casts the field at a
 * fixed index, so the Add order and the indexes must change together.
 */
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class DataBlockFooter : DeltaCommand
    {
        /// <summary>
        /// The send and receive prefixes are empty, and "*" is the command prefix.
        /// </summary>
        public DataBlockFooter() : base("*", "", "")
		{
			//* 05:00:15,0.07,21:12:40,-0.04,-9380,   m3,12.29
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            this.Fields.Add(new FieldFloat());
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            this.Fields.Add(new FieldFloat());
            this.Fields.Add(new FieldLong());
            this.Fields.Add(new FieldTotaliserUnits(0));
            this.Fields.Add(new FieldFloat());
            this.Fields.Add(new FieldFloat());
            this.Fields.Add(new FieldString());
		}

        public TimeSpan MinTime
        {
            // Only the time of day is returned, and any date part the field holds is dropped.
            get { return (Fields[0] as FieldDateTime).Value.TimeOfDay; }
        }

        public float MinValue
        {
            get { return (Fields[1] as FieldFloat).Value; }
        }

        public TimeSpan MaxTime
        {
            get { return (Fields[2] as FieldDateTime).Value.TimeOfDay; }
        }

        public float MaxValue
        {
            get { return (Fields[3] as FieldFloat).Value; }
        }

        public long Totaliser
        {
            get { return (Fields[4] as FieldLong).Value; }
        }

        public DalleRex.CommonData.DataUnitsEnum TotalUnits
        {
            // The units field holds a numeric unit code, which is cast straight to DataUnitsEnum,
            // so both must share the same numbering.
            get { return (DalleRex.CommonData.DataUnitsEnum)(Fields[5] as FieldTotaliserUnits).Value.Unit; }
        }

        public float IntBatteryVoltage
        {
            get { return (Fields[6] as FieldFloat).Value; }
        }

        public float ExtBatteryVoltage
        {
            get { return (Fields[7] as FieldFloat).Value; }
        }

        public string Signal
        {
            get { return (Fields[8] as FieldString).Value; }
        }
    }
}
