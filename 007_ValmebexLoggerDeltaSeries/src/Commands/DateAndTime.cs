using Valmebex.Logger.DeltaSeries.ErrorReporting;
using Valmebex.Logger.DeltaSeries.Fields;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class DateAndTime : DeltaCommand
    {
        public FieldDateTime LoggerDate
        {
            // The setter swaps the whole field object, so anything holding the old field no longer
            // sees this command's value.
            get { return (FieldDateTime)Fields[0]; }
            set { this.Fields[0] = value; }
        }

        public FieldDateTime LoggerTime
        {
            get { return (FieldDateTime)Fields[1]; }
            set { this.Fields[1] = value; }
        }

        public DayOfWeek Day
        {
            // Read from the date field, index 0, not from the time field.
            get { return (Fields[0] as FieldDateTime).Value.DayOfWeek; }
        }

        public DateAndTime(string strSendPrefix = "#", string strReceivePrefix = "d")
            : base("DT", strSendPrefix, strReceivePrefix)
        {
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
        }

        /// <summary>
        /// Push the current time to the time fields
        /// </summary>
        public bool AlwaysNow { get; set; }

        /// <summary>
        /// Formats the fields into a command syntax
        /// </summary>
        /// <param name="format">Should the fields all be visible, or not</param>
        public override string ToString(CommandFormat format)
        {
            
            //Used to replace the current time with the now time at the point it is being used
            DateTime time, date;
            // These start with default values only so the variables are definitely assigned. They
            // are used only when AlwaysNow is set.
            time = new DateTime();
            date = new DateTime();
            //Only perform a replacement if the value should be now
            if (AlwaysNow)
            {
                /*Storing the old time in the variable, and seting it to now.*/
                time = LoggerTime.Value;
                date = LoggerDate.Value;
                // The current time goes in just while the command text is built. The stored values
                // are put back afterwards, so the object keeps what was parsed or set.
                LoggerTime.Value = DateTime.Now;
                LoggerDate.Value = DateTime.Now;
            }
            string strResult = base.ToString(format);
            
            /*The operation was completed, restore the original times.*/
            if (AlwaysNow)
            {
                LoggerTime.Value = time;
                LoggerDate.Value = date;
            }
            return strResult;
        }
    }
}
