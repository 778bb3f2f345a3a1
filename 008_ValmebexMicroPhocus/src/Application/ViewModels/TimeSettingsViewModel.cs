/*
 * Computes the local time settings shown in a settings view: the zone's standard name, the next
 * daylight saving change and its hour shift, and a fixed time server name. Every value is worked
 * out once in the constructor from the legacy TimeZone API. Setters only store the value and raise
 * a change notification, so setting SelectedTimeZone recomputes nothing.
 */
using Valmebex.MVVM;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// View model exposing the time zone and daylight saving settings.
    /// </summary>
    public class TimeSettingsViewModel : ViewModel
    {
        #region Private fields

        private String m_NTPServerName;

        private TimeZoneInfo m_SelectedTimeZone;

        private String m_TimeZoneText;

        private Int32 m_DSTAdjust;

        private DateTime m_DSTDate;

        private DateTime m_DSTEndDate;
        #endregion Private fields

        #region Public properties

        public String NTPServerName
        {
            get
            {
                return m_NTPServerName;
            }
            set
            {
                m_NTPServerName = value;
                OnPropertyChanged(() => NTPServerName);
            }
        }

        /// <summary>
        /// Asks the system for its zones on every read, so each binding read builds a fresh
        /// collection.
        /// </summary>
        public IReadOnlyCollection<TimeZoneInfo> TimeZoneList
        {
            get 
            {
                return TimeZoneInfo.GetSystemTimeZones();
            } 
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                return m_SelectedTimeZone;
            }
            set
            {
                m_SelectedTimeZone = value;
                OnPropertyChanged(() => SelectedTimeZone);
            }
        }

        public String TimeZoneText
        {
            get
            {
                return m_TimeZoneText;
            }
            set
            {
                m_TimeZoneText = value;
                OnPropertyChanged(() => TimeZoneText);
            }
        }

        public Int32 DSTAdjust
        {
            get
            {
                return m_DSTAdjust;
            }
            set
            {
                m_DSTAdjust = value;
                OnPropertyChanged(() => DSTAdjust);
            }
        }

        public DateTime DSTDate
        {
            get
            {
                return m_DSTDate;
            }
            set
            {
                m_DSTDate = value;
                OnPropertyChanged(() => DSTDate);
            }
        }

        public DateTime DSTEndDate
        {
            get
            {
                return m_DSTEndDate;
            }
            set
            {
                m_DSTEndDate = value;
                OnPropertyChanged(() => DSTEndDate);
            }
        }

        /// <summary>
        /// Formats DSTDate with the current culture's short date pattern.
        /// </summary>
        public String DSTStart
        {
            get
            {
                return DSTDate.ToShortDateString();
            }
        }

        public String DSTEnd
        {
            get
            {
                return DSTEndDate.ToShortDateString();
            }
        }

        /// <summary>
        /// Has no change notification and is set only by the constructor, when DSTAdjust is
        /// positive.
        /// </summary>
        public Boolean DisplayPlus { get; set; }
        #endregion Public properties

        #region Constructors

        public TimeSettingsViewModel()
        {
            // Uses the standard name even while daylight saving is in effect.
            TimeZoneText = TimeZone.CurrentTimeZone.StandardName;

            TimeZone localZone = TimeZone.CurrentTimeZone;
            DaylightTime this_year = localZone.GetDaylightChanges(DateTime.Now.Year);

            TimeZone lz = TimeZone.CurrentTimeZone;
            DaylightTime next_year = lz.GetDaylightChanges(DateTime.Now.AddYears(1).Year);


            // Holds this year's and next year's change dates, so a change still counts as upcoming
            // late in the year, after this year's end date has passed.
            List<DateTime> DSTdates = new List<DateTime>()
            {
                this_year.Start,
                this_year.End,
                next_year.Start,
                next_year.End
            };

            try
            {
                // First throws when no candidate lies after now, and the catch below then falls
                // back to one year ahead with no shift.
                DSTDate = DSTdates.Where(d => d > DateTime.Now).OrderBy(d => d).First();
                // Hours drops any minutes of the offset, so an offset of +5:30 gives 5.
                DSTAdjust = TimeZone.CurrentTimeZone.GetUtcOffset(DSTDate.AddDays(1)).Hours;
            }
            catch
            {
                DSTDate = DateTime.Now.AddYears(1);
                DSTAdjust = 0;
            }

            Double exponent = Convert.ToDouble(TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now));
            // Signs the zone's daylight delta by the current state. Example: with a 1-hour delta,
            // outside daylight time the exponent is 0 and the result is +1; during daylight time
            // it is 1 and the result is -1.
            DSTAdjust = (Int32)(Math.Pow(-1, exponent) * this_year.Delta.Hours);

            if (DSTAdjust > 0)
            {
                DisplayPlus = true;
            }

            using (var adapter = DbAdapter.GetNewAdapter())
            {
                NTPServerName = "ntp.example";
            }
        }
        #endregion Constructors
    }
}
