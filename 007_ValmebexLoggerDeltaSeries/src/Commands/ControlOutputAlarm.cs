using System;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// An alarm reported by a control output
    /// </summary>
    public class ControlOutputAlarm : DeltaCommand
    {
        /// <summary>
        /// Timestamp for the event
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                // Combines the date part from the first field with only the time of day from the
                // second, so any date held in the time field is ignored.
                return Date.Value.Add(Time.Value.TimeOfDay);
            }
        }

        /// <summary>
        /// Date of the alarm
        /// </summary>
        public FieldDateTime Date { get { return (FieldDateTime)Fields[0]; } }

        /// <summary>
        /// Time of the alarm
        /// </summary>
        public FieldDateTime Time { get { return (FieldDateTime)Fields[1]; } }

        /// <summary>
        /// Site name
        /// </summary>
        public FieldString SiteName { get { return (FieldString)Fields[2]; } }

        /// <summary>
        /// Alarm Description
        /// </summary>
        public FieldString Description { get { return (FieldString)Fields[3]; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlOutputAlarm() : base("CONTROL", "#", "d")
        {
            // Date comes before time on the wire; the Timestamp property relies on indexes 0 and 1
            // holding these.
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
        }
    }
}
