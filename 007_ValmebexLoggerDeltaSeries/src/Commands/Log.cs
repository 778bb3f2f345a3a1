/*
 * Holds the five LOG fields as typed date, time and integer values, reading and writing them
 * through the shared Fields list by fixed index.
 */
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using System;

    using Fields;

    public class Log : DeltaCommand
    {
        /// <summary>
        /// Each accessor casts its field by index. The order matches the constructor below, with
        /// dates at 0 and 2, times at 1 and 3, and the integer at 4.
        /// </summary>
        public DateTime LoggingStartDate
        {
            get { return (Fields[0] as FieldDateTime).Value; }
            set { (Fields[0] as FieldDateTime).Value = value; }
        }

        public DateTime LoggingStartTime
        {
            get { return (Fields[1] as FieldDateTime).Value; }
            set { (Fields[1] as FieldDateTime).Value = value; }
        }

        public DateTime LoggingEndData
        {
            get { return (Fields[2] as FieldDateTime).Value; }
            set { (Fields[2] as FieldDateTime).Value = value; }
        }

        public DateTime LoggingEndTime
        {
            get { return (Fields[3] as FieldDateTime).Value; }
            set { (Fields[3] as FieldDateTime).Value = value; }
        }

        public Int32 MinBytesBeforePurge
        {
            get { return (Fields[4] as FieldInt32).Value; }
            set { (Fields[4] as FieldInt32).Value = value; }
        }

        public Log(string strCommandPrefix, string strSendPrefix, string strReceivePrefix) : base(strCommandPrefix, strSendPrefix, strReceivePrefix)
        {
            CommandPrefix = "LOG";  // override the outside parameter

            // Date and time use different display types, so each start or end moment is split over
            // two fields.
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));
            Fields.Add(new FieldInt32());
        }
    }
}
