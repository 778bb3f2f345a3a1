/*
 * Edits a drive-by schedule made of a start and end time of day, a sampling interval and a set of
 * weekdays. Selecting a DrivebyConfiguration copies its fields into these properties. Its days bit
 * field is unpacked into a name-to-flag dictionary, which GetDriveByDays packs back into the same
 * integer. The two time setters call each other, so every change reapplies both sets of clamps,
 * keeping the end after the start and within six hours of it. The constructor takes the
 * configuration from the database or the configuration object, or falls back to defaults.
 */
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class DriveByViewModel : ViewModel
    {

        private bool m_DriveByEnabled;
        public bool DriveByEnabled
        {
            get { return m_DriveByEnabled; }
            set
            {
                m_DriveByEnabled = value;
                OnPropertyChanged(() => DriveByEnabled);
            }
        }

        private bool m_NotModem;
        public bool NotModem
        {
            get { return m_NotModem; }
            set
            {
                m_NotModem = value;
                OnPropertyChanged(() => NotModem);
            }
        }

        private DateTime m_DriveByStartTime;
        public DateTime DriveByStartTime
        {
            get { return m_DriveByStartTime; }
            set
            {
                m_DriveByStartTime = value;
                // Clamps only the hour and keeps the minutes: 23:30 becomes 22:30 and 00:15
                // becomes 01:15.
                if (value.TimeOfDay.Hours > 22)
                {
                    m_DriveByStartTime = m_DriveByStartTime.AddHours(-m_DriveByStartTime.Hour).AddHours(22);
                }
                if (value.TimeOfDay.Hours < 1)
                {
                    m_DriveByStartTime = m_DriveByStartTime.AddHours(-m_DriveByStartTime.Hour).AddHours(1);
                }
                // An equal or earlier end is pushed through the end setter to one hour after the
                // start. For example, start 22:30 with end 10:00 gives end 23:30, and that setter
                // then reassigns the start.
                if (m_DriveByStartTime.TimeOfDay >= DriveByEndTime.TimeOfDay)
                {
                    DriveByEndTime = DriveByStartTime.AddHours(1);
                }
                // Written to the field directly, so the end setter's rules do not run again. Start
                // 01:00 with end 09:00 gives end 07:00, since 9 exceeds 1 + 6.
                if (m_DriveByEndTime.Hour > m_DriveByStartTime.Hour + 6)
                {
                    m_DriveByEndTime = m_DriveByStartTime.AddHours(6);
                }
                OnPropertyChanged(() => DriveByEndTime);
                OnPropertyChanged(() => DriveByStartTime);
            }
        }

        private DateTime m_DriveByEndTime;
        public DateTime DriveByEndTime
        {
            get { return m_DriveByEndTime; }
            set
            {
                m_DriveByEndTime = value;
                if (value.TimeOfDay.Hours > 23)
                {
                    m_DriveByEndTime = m_DriveByEndTime.AddHours(-m_DriveByEndTime.Hour).AddHours(23);
                }
                // Moves an end in hour 0 or 1 up to hour 2 and keeps the minutes.
                if (value.TimeOfDay.Hours < 2)
                {
                    m_DriveByEndTime = m_DriveByEndTime.AddHours(-m_DriveByEndTime.Hour).AddHours(2);
                }

                if (m_DriveByEndTime.Hour > DriveByStartTime.Hour + 6)
                {
                    DriveByEndTime = DriveByStartTime.AddHours(6);
                }
                // The self-assignment reruns the start setter, so its clamps and ordering check
                // see the new end.
                DriveByStartTime = DriveByStartTime;
                OnPropertyChanged(() => DriveByEndTime);
            }
        }

        private int m_intervalSeconds;

        public int IntervalSeconds
        {
            get { return m_intervalSeconds; }
            set
            {
                m_intervalSeconds = value;
                // Keeps the interval within 2 to 59 seconds: 1 becomes 2 and 90 becomes 59.
                if (m_intervalSeconds < 2)
                {
                    m_intervalSeconds = 2;
                }
                if (m_intervalSeconds > 59)
                {
                    m_intervalSeconds = 59;
                }
                OnPropertyChanged(() => IntervalSeconds);
            }
        }

        private Dictionary<string, int> m_DriveByDays;
        public Dictionary<string, int> DriveByDays
        {
            get { return m_DriveByDays; }
            set
            {
                m_DriveByDays = value;
                OnPropertyChanged(() => DriveByDays);
            }
        }

        private DrivebyConfiguration m_SelectedDriveBy;
        public DrivebyConfiguration DriveBy
        {
            get { return m_SelectedDriveBy; }
            set
            {
                m_SelectedDriveBy = value;
                // A null selection and id 1 both mark drive-by as disabled. A null selection also
                // keeps the current times, interval and days.
                DriveByEnabled = true;
                if (m_SelectedDriveBy == null || m_SelectedDriveBy.id == 1)
                {
                    DriveByEnabled = false;
                }
                if (m_SelectedDriveBy == null)
                {
                    OnPropertyChanged(() => DriveBy);
                    return;
                }

                // The start is assigned first, so its ordering check runs against the previous
                // end. The end setter then reruns the start rules.
                DriveByStartTime = m_SelectedDriveBy.start_time;
                DriveByEndTime = m_SelectedDriveBy.end_time;
                IntervalSeconds = (int)m_SelectedDriveBy.interval;
                // Writes days in binary padded to seven digits, with the last digit as Sunday and
                // the first as Saturday. Days 5 gives 0000101, so Sunday and Tuesday are 1.
                byte[] days = Convert.ToString(m_SelectedDriveBy.days, 2).PadLeft(7, '0').Select(c => byte.Parse(c.ToString())).ToArray();
                DriveByDays = new Dictionary<string, int>();
                DriveByDays.Add(Resources.sSunday, days[6]);
                DriveByDays.Add(Resources.sMonday, days[5]);
                DriveByDays.Add(Resources.sTuesday, days[4]);
                DriveByDays.Add(Resources.sWednesday, days[3]);
                DriveByDays.Add(Resources.sThursday, days[2]);
                DriveByDays.Add(Resources.sFriday, days[1]);
                DriveByDays.Add(Resources.sSaturday, days[0]);
                OnPropertyChanged(() => DriveBy);
                OnPropertyChanged(() => DriveByDays);
            }
        }

        public DriveByViewModel(Configuration config)
        {

            using (var db = DbAdapter.GetNewAdapter())
            {
                // The adapter is disposed when the using block ends. Only the fallback branch sets
                // NotModem, and DriveByDays stays null there and whenever Find returns null.
                if (config.driveby_id.HasValue)
                {
                    DriveBy = db.DrivebyConfigurations.Find(config.driveby_id);
                }
                else if (config.DrivebyConfiguration != null)
                {
                    DriveBy = config.DrivebyConfiguration;
                }
                else
                {
                    IntervalSeconds = 5;
                    DriveByEnabled = false;
                    NotModem = true;
                }

            }

        }

        public DriveByViewModel()
        { }

        /// <summary>
        /// Rebuilds the bit field from Saturday down to Sunday, the reverse of the DriveBy setter.
        /// Sunday and Tuesday at 1 give 0000101, which is 5. Every flag must be 0 or 1 and all
        /// seven keys must exist, or the parse or lookup throws.
        /// </summary>
        public int GetDriveByDays()
        {
            return Convert.ToInt32(DriveByDays[Resources.sSaturday].ToString() +
                                   DriveByDays[Resources.sFriday].ToString() +
                                   DriveByDays[Resources.sThursday].ToString() +
                                   DriveByDays[Resources.sWednesday].ToString() +
                                   DriveByDays[Resources.sTuesday].ToString() +
                                   DriveByDays[Resources.sMonday].ToString() +
                                   DriveByDays[Resources.sSunday].ToString(), 2);
        }

        /// <summary>
        /// Adds the key if it is absent, and raises no change notification.
        /// </summary>
        public void SetDay(string key, int value)
        {
            DriveByDays[key] = value;
        }

    }

}
