/*
 * Models the LOG command's start and end moments, each split over a date field and a time-of-day
 * field, plus a purge threshold. Combined LoggingStart and LoggingEnd properties read and write
 * across each pair. Turning CyclicLogging on saves the end date, end time and threshold through
 * the fields' backup calls, then writes fixed cyclic values. Turning it off restores any saved
 * values. After each parse the cyclic state is re-derived by comparing the fields with those same
 * fixed values.
 */
using System;
namespace Valmebex.Logger.DeltaSeries.Commands
{
    using Fields;

    public class LoggingControl : DeltaCommand
    {
        #region Members

        /// <summary>
        /// The setter stores the flag before SetCyclicLogging changes the fields, then notifies.
        /// Setting the same value again calls SetCyclicLogging again.
        /// </summary>
        public bool CyclicLogging
        {
            get
            {
                return m_CyclicLogging;
            }

            set
            {
                m_CyclicLogging = value;
                SetCyclicLogging(value);

                NotifyPropertyChanged("CyclicLogging");
            }
        }

        /// <summary>
        /// On true, each of the three fields is backed up before being overwritten with 2099-12-31,
        /// 23:59:00 and 1048576. On false, each field is restored only if TryPopBackup returns a
        /// saved value, so fields with nothing saved keep their current values.
        /// </summary>
        private void SetCyclicLogging(bool value)
        {
            if (value)
            {
                EndDate.PushBackup();
                EndDate.Value = new DateTime(2099, 12, 31);
                EndTime.PushBackup();
                EndTime.Value = new DateTime(1, 1, 1, 23, 59, 00);
                MinBytesBeforePurge.PushBackup();
                MinBytesBeforePurge.Value = 1048576;
            }
            else
            {
                // Restore the pre cyclic conditions
                object objDate;
                if (EndDate.TryPopBackup(out objDate))
                {
                    this.EndDate.Value = (DateTime)objDate;
                }

                object objEndTime;
                if (EndTime.TryPopBackup(out objEndTime))
                {
                    this.EndTime.Value = (DateTime)objEndTime;
                }

                object objUint32;
                if(MinBytesBeforePurge.TryPopBackup(out objUint32))
                {
                    // Unboxing needs the saved object to be exactly a UInt32, and exactly a
                    // DateTime for the two fields above, or it throws InvalidCastException.
                    this.MinBytesBeforePurge.Value = (UInt32)objUint32;
                }
            }
        }

        /// <summary>
        ///  Called after a read from the instrument has completed.  We need to verify whether or not it's cyclic brings and update the public property if it is or isn't
        /// </summary>
        private void SetCyclicLoggingFromParse()
        {
            // The comparison is with midnight of 2099-12-31, so an end date carrying any time part
            // does not match. When the date doesn't match, m_CyclicLogging is left unchanged and
            // no notification is raised.
            if (EndDate.Value == new DateTime(2099, 12, 31))
            {
                // Seconds are not compared: an end time of 23:59:30 with a threshold of 1048576
                // still counts as cyclic.
                if (EndTime.Value.Hour == 23 && EndTime.Value.Minute == 59 && MinBytesBeforePurge.Value == 1048576)
                {
                    m_CyclicLogging = true;
                }
                else
                    m_CyclicLogging = false;

                NotifyPropertyChanged("CyclicLogging");
            }
        }

        public DateTime LoggingEnd
        {
            get
            {
                // Year, month and day come from EndDate and the time of day from EndTime. For
                // example, an end time of 18:30:00 gives EndDate's day at 18:30:00. Milliseconds
                // are dropped.
                return new DateTime(
                    EndDate.Value.Year,
                    EndDate.Value.Month,
                    EndDate.Value.Day,
                    EndTime.Value.Hour,
                    EndTime.Value.Minute,
                    EndTime.Value.Second);
            }

            set
            {
                // The date keeps midnight and the time is placed on DateTime's first day, so each
                // field carries only its own part.
                EndDate.Value = new DateTime(
                    value.Year,             // Provides support for AM/PM dates which should be rounded down
                    value.Month,
                    value.Day);

                EndTime.Value = new DateTime(
                                1,
                                1,
                                1,
                                value.Hour,
                                value.Minute,
                                value.Second);

                NotifyPropertyChanged("LoggingEnd");
            }
        }

        public DateTime LoggingStart
        {
            get
            {
                // Built the same way as LoggingEnd, from StartDate and StartTime. The setter below
                // splits the value in the same way.
                return new DateTime(
                    StartDate.Value.Year,
                    StartDate.Value.Month,
                    StartDate.Value.Day,
                    StartTime.Value.Hour,
                    StartTime.Value.Minute,
                    StartTime.Value.Second);
            }

            set
            {
                StartDate.Value = new DateTime(
                    value.Year,             // Provides support for AM/PM dates which should be rounded down
                    value.Month,
                    value.Day);

                StartTime.Value = new DateTime(
                                1,
                                1,
                                1,
                                value.Hour,
                                value.Minute,
                                value.Second);

                NotifyPropertyChanged("LoggingStart");
            }
        }

        public FieldDateTime StartDate
        {
            get{ return Fields[0] as FieldDateTime; }
        }

        public FieldDateTime StartTime
        {
            get{ return Fields[1] as FieldDateTime; }
        }

        public FieldDateTime EndDate
        {
            get { return Fields[2] as FieldDateTime; }
        }

        public FieldDateTime EndTime
        {
            get { return Fields[3] as FieldDateTime; }
        }

        public FieldUInt32 MinBytesBeforePurge
        {
            get { return Fields[4] as FieldUInt32; }
        }

        DateTime m_TempStart = DateTime.MinValue;
        DateTime m_TempEnd = DateTime.MaxValue;

        public static readonly DateTime MAX_DATE =  new DateTime(2099, 12, 31, 23, 59, 59); // max range for log is Dec 31, 2099  23:59:59

        bool m_NeedsDateCoerce = false;
        bool m_CyclicLogging = false;
        bool m_UseMaximumDates = false;

        #endregion

        #region Constructors

        public LoggingControl(string strSendPrefix, string strReceivePrefix) : base("LOG", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));
            Fields.Add(new FieldUInt32());

            // Only the two date fields are subscribed. The handler maps whichever field fired to
            // the combined property name.
            StartDate.ValueChanged  += new Field<DateTime>.ValueChangedDelegate(Date_ValueChanged);
            EndDate.ValueChanged    += new Field<DateTime>.ValueChangedDelegate(Date_ValueChanged);
        }

        #endregion

        #region override methods

        void Date_ValueChanged(object sender, ValueChangedEventsArgs<DateTime> e)
        {
            if (e.Field == StartDate || e.Field == StartTime)
                NotifyPropertyChanged("LoggingStart");
            if (e.Field == EndDate || e.Field == EndTime)
                NotifyPropertyChanged("LoggingEnd");
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // The base parse fills the fields first. The cyclic flag is then re-derived from them
            // whether or not parsing succeeded.
            bool result = base.OnParse(strCommand, out error);
            SetCyclicLoggingFromParse();

            return result;
        }

        #endregion
    }
}
