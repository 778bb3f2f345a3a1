/*
 * WPF control for choosing a time of day, keeping a DateTime in Time and its hour, minute and
 * second in separate dependency properties that a template can bind to. A change to Time
 * recomputes the allowed ranges and pushes its parts into Hour, Minute and Seconds; once the
 * control is loaded, a change to one of those rebuilds Time with that part replaced, which runs
 * the Time callback again. MinimumTime and MaximumTime feed MinHour to MaxSecond, plain properties
 * announced through PropertyChanged so the template can limit its inputs. The look comes from a
 * default style keyed on the type.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Valmebex.UILibrary.Wpf
{
    public class TimePicker : Control, INotifyPropertyChanged
    {
        #region Public Properties
        /// <summary>
        /// The Show flags default to true and are only stored here, for the template to read.
        /// </summary>
        public static DependencyProperty ShowHoursProperty = DependencyProperty.Register("ShowHours", typeof(bool), typeof(TimePicker), new PropertyMetadata(true));
        public static DependencyProperty ShowMinutesProperty = DependencyProperty.Register("ShowMinutes", typeof(bool), typeof(TimePicker), new PropertyMetadata(true));
        public static DependencyProperty ShowSecondsProperty = DependencyProperty.Register("ShowSeconds", typeof(bool), typeof(TimePicker), new PropertyMetadata(true));
        /// <summary>
        /// Binds two-way by default, so a binding to Time writes the user's choice back without
        /// Mode=TwoWay; the default value is midnight of 1 January of year 1.
        /// </summary>
        public static DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(DateTime), typeof(TimePicker), new FrameworkPropertyMetadata(new DateTime(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnTimeChanged)));
        /// <summary>
        /// Hour is registered without a validation callback, so a value outside 0 to 23 is stored
        /// and then reaches the DateTime constructor in OnHourChanged once the control is loaded.
        /// </summary>
        public static DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, OnHourChanged));
        /// <summary>
        /// The validation callback makes SetValue throw ArgumentException for any minute outside 0
        /// to 59.
        /// </summary>
        public static DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, OnMinuteChanged), OnValidateMinute);
        /// <summary>
        /// Seconds shares the minute validator because both range from 0 to 59.
        /// </summary>
        public static DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, OnSecondsChanged), OnValidateMinute);
        /// <summary>
        /// The MinValue default gives lower limits of 0:00:00 once the limits are first computed.
        /// </summary>
        public static readonly DependencyProperty MinimumTimeProperty = DependencyProperty.Register("MinimumTime", typeof(DateTime), typeof(TimePicker), new UIPropertyMetadata(DateTime.MinValue, OnMinimumTimeChanged));
        /// <summary>
        /// The MaxValue default has a time part of 23:59:59.9999999, giving upper limits of 23, 59
        /// and 59.
        /// </summary>
        public static readonly DependencyProperty MaximumTimeProperty = DependencyProperty.Register("MaximumTime", typeof(DateTime), typeof(TimePicker), new UIPropertyMetadata(DateTime.MaxValue, OnMaximumTimeChanged));

        /// <summary>
        /// The limits are computed from the new Time before the parts are set; each part callback
        /// then rebuilds Time from the value already stored, so Time stays the same apart from any
        /// fraction of a second, and equal values raise no further callback.
        /// </summary>
        private static void OnTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            // No callback runs for the default Time, MinimumTime or MaximumTime, so all six limits
            // stay 0 until one of these three changes.
            p_TP.CalculateMaxValues();
            p_TP.CalculateMinValues();
            p_TP.Hour = p_TP.Time.Hour;
            p_TP.Minute = p_TP.Time.Minute;
            p_TP.Seconds = p_TP.Time.Second;
        }
        private static void OnHourChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            // Before Loaded, setting Hour leaves Time as it is; a later change to Time overwrites
            // Hour.
            if (p_TP.IsLoaded)
            {
                DateTime p_Time = p_TP.Time;
                // Keeps the date, minute and second; building from whole seconds drops any
                // fraction of a second, and an hour outside 0 to 23 makes this constructor throw
                // ArgumentOutOfRangeException.
                p_Time = new DateTime(p_Time.Year, p_Time.Month, p_Time.Day, (int)e.NewValue, p_Time.Minute, p_Time.Second);
                p_TP.Time = p_Time;
            }

        }
        /// <summary>
        /// Accepts only boxed ints from 0 to 23.
        /// </summary>
        private static bool OnValidateHour(object value)
        {
            if (value is int)
            {
                int p_Int = (int)value;
                if (p_Int <= 23 && p_Int >= 0)
                    return true;
            }
            return false;
        }
        private static void OnMinuteChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            if (p_TP.IsLoaded)
            {
                DateTime p_Time = p_TP.Time;
                // Same rebuild as for Hour with only the minute replaced; the minute is already
                // validated to 0 to 59.
                p_Time = new DateTime(p_Time.Year, p_Time.Month, p_Time.Day, p_Time.Hour, (int)e.NewValue, p_Time.Second);
                p_TP.Time = p_Time;
            }

        }

        private static bool OnValidateMinute(object value)
        {
            if (value is int)
            {
                int p_Int = (int)value;
                if (p_Int <= 59 && p_Int >= 0)
                    return true;
            }
            return false;
        }

        private static void OnSecondsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            if (p_TP.IsLoaded)
            {
                DateTime p_Time = p_TP.Time;
                // Same rebuild with only the second replaced.
                p_Time = new DateTime(p_Time.Year, p_Time.Month, p_Time.Day, p_Time.Hour, p_Time.Minute, (int)e.NewValue);
                p_TP.Time = p_Time;
            }

        }

        public DateTime MinimumTime
        {
            get { return (DateTime)GetValue(MinimumTimeProperty); }
            set { SetValue(MinimumTimeProperty, value); }
        }
        private static void OnMinimumTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            // Only the lower limits depend on MinimumTime, so the upper ones are left alone.
            p_TP.CalculateMinValues();
        }

        public DateTime MaximumTime
        {
            get { return (DateTime)GetValue(MaximumTimeProperty); }
            set { SetValue(MaximumTimeProperty, value); }
        }
        private static void OnMaximumTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker p_TP = sender as TimePicker;
            // Only the upper limits depend on MaximumTime.
            p_TP.CalculateMaxValues();
        }

        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public bool ShowHours
        {
            get { return (bool)GetValue(ShowHoursProperty); }
            set { SetValue(ShowHoursProperty, value); }
        }

        public bool ShowMinutes
        {
            get { return (bool)GetValue(ShowMinutesProperty); }
            set { SetValue(ShowMinutesProperty, value); }
        }

        public bool ShowSeconds
        {
            get { return (bool)GetValue(ShowSecondsProperty); }
            set { SetValue(ShowSecondsProperty, value); }
        }

        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        #endregion
        #region Bindable (derived from nondependency) Properties

        public string TimeSeperator
        {
            get
            {
                // Read from the current UI culture on every get; no PropertyChanged is raised for
                // it, so a binding keeps the value it read first.
                return System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.TimeSeparator;
            }
        }

        #region MaxValues

        /// <summary>
        /// Plain fields rather than dependency properties; the setters below raise PropertyChanged
        /// for the template.
        /// </summary>
        int _MinHour = 0, _MinMinute = 0, _MinSecond = 0;
        int _MaxHour = 0, _MaxMinute = 0, _MaxSecond = 0;

        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public int MaxHour { get { return _MaxHour; } set { _MaxHour = value; OnPropertyChanged("MaxHour"); } }
        public int MaxMinute { get { return _MaxMinute; } set { _MaxMinute = value; OnPropertyChanged("MaxMinute"); } }
        public int MaxSecond { get { return _MaxSecond; } set { _MaxSecond = value; OnPropertyChanged("MaxSecond"); } }

        public int MinHour { get { return _MinHour; } set { _MinHour = value; OnPropertyChanged("MinHour"); } }
        public int MinMinute { get { return _MinMinute; } set { _MinMinute = value; OnPropertyChanged("MinMinute"); } }
        public int MinSecond { get { return _MinSecond; } set { _MinSecond = value; OnPropertyChanged("MinSecond"); } }


        #endregion

        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call lets the event fire with no handler attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        #endregion

        #region Construction Methods
        static TimePicker()
        {
            // Points the default style key at TimePicker, so the control takes the template
            // defined for it instead of the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }
        #endregion
        #region Calculators
        /// <summary>
        /// Compares only the time-of-day parts and ignores the date. With MaximumTime 17:30:20: at
        /// 15:xx minutes and seconds may go to 59; at 18:xx both limits are 0; at 17:10 MaxMinute
        /// is 30 and MaxSecond 59; at 17:30 they are 30 and 20; at 17:45 they are 30 and 0.
        /// </summary>
        private void CalculateMaxValues()
        {
            // MaxHour always follows MaximumTime, whatever the current hour.
            MaxHour = MaximumTime.Hour;
            if (Time.Hour < MaximumTime.Hour)
            {
                MaxMinute = 59;
                MaxSecond = 59;
            }
            else if (Time.Hour > MaximumTime.Hour)
            {
                MaxMinute = 0;
                MaxSecond = 0;
            }
            else//same hour
            {
                // Within the limiting hour the minute limit is the maximum's own minute, and the
                // second limit depends on where the current minute stands.
                MaxMinute = MaximumTime.Minute;
                if (Time.Minute < MaximumTime.Minute)
                {
                    MaxSecond = 59;
                }
                else if (Time.Minute > MaximumTime.Minute)
                {
                    MaxSecond = 0;
                }
                else
                {
                    MaxSecond = MaximumTime.Second;
                }
            }
        }
        /// <summary>
        /// A different hour, earlier or later, leaves minute and second starting at 0. With
        /// MinimumTime 08:15:40: at 09:00 MinMinute and MinSecond are 0; at 08:20 they are 15 and
        /// 0; at 08:15 they are 15 and 40.
        /// </summary>
        private void CalculateMinValues()
        {
            MinHour = MinimumTime.Hour;
            if (Time.Hour < MinimumTime.Hour)
            {
                MinMinute = 0;
                MinSecond = 0;
            }
            else if (Time.Hour > MinimumTime.Hour)
            {
                MinMinute = 0;
                MinSecond = 0;
            }
            else//same hour
            {
                // Only in the same hour does the minute floor rise to the minimum's own minute.
                MinMinute = MinimumTime.Minute;
                if (Time.Minute < MinimumTime.Minute)
                {
                    MinSecond = 0;
                }
                else if (Time.Minute > MinimumTime.Minute)
                {
                    MinSecond = 0;
                }
                else
                {
                    // Only an exact hour and minute match raises the seconds floor.
                    MinSecond = MinimumTime.Second;
                }
            }
        }
        #endregion
    }
}
