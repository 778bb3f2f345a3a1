/*
 * Extension and helper methods for the TimeInterval enum. ToTimeSpan gives each member's duration,
 * and two methods return fixed menus of intervals for channel logging and for messaging windows.
 * GetIntervalRange filters every enum member by duration, so it depends on ToTimeSpan covering
 * each member.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries
{
    public static class TimeIntervalClass
    {
        /// <summary>
        /// Maps each member to a fixed duration using the TimeSpan (days, hours, minutes, seconds)
        /// and (..., milliseconds) constructors; OFF is zero. A member with no case throws
        /// NotImplementedException, so the MinValue starting value is never returned.
        /// </summary>
        public static TimeSpan ToTimeSpan(this TimeInterval a_Value)
        {
            TimeSpan retSpan = TimeSpan.MinValue;
            switch (a_Value)
            {
                case TimeInterval.OFF:
                    retSpan = new TimeSpan(0,0,0,0);
                    break;
                case TimeInterval.FIVE_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0,5);
                    break;
                case TimeInterval.TEN_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 10);
                    break;
                case TimeInterval.TWENTY_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 20);
                    break;
                case TimeInterval.FIFTY_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 50);
                    break;
                case TimeInterval.ONE_HUNDRED_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 100);
                    break;
                case TimeInterval.TWO_HUNDRED_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 200);
                    break;
                case TimeInterval.FIVE_HUNDRED_MS:
                    retSpan = new TimeSpan(0, 0, 0, 0, 500);
                    break;
                case TimeInterval.ONE_SEC:
                    // Four-argument form is days, hours, minutes, seconds, so this is one second.
                    retSpan = new TimeSpan(0, 0, 0,1);
                    break;
                case TimeInterval.TWO_SEC:
                    retSpan = new TimeSpan(0, 0, 0,2);
                    break;
                case TimeInterval.THREE_SEC:
                    retSpan = new TimeSpan(0, 0, 0,3);
                    break;
                case TimeInterval.FIVE_SEC:
                    retSpan = new TimeSpan(0, 0, 0,5);
                    break;
                case TimeInterval.TEN_SEC:
                    retSpan = new TimeSpan(0, 0, 0,10);
                    break;
                case TimeInterval.FIFTEEN_SEC:
                    retSpan = new TimeSpan(0, 0, 0,15);
                    break;
                case TimeInterval.TWENTY_SEC:
                    retSpan = new TimeSpan(0, 0, 0, 20);
                    break;
                case TimeInterval.THIRTY_SEC:
                    retSpan = new TimeSpan(0, 0, 0,30);
                    break;
                case TimeInterval.ONE_MIN:
                    // Minutes sit in the third position, so this is one minute, not one hour.
                    retSpan = new TimeSpan(0, 0, 1,0);
                    break;
                case TimeInterval.TWO_MIN:
                    retSpan = new TimeSpan(0, 0, 2,0);
                    break;
                case TimeInterval.THREE_MIN:
                    retSpan = new TimeSpan(0, 0, 3,0);
                    break;
                case TimeInterval.FIVE_MIN:
                    retSpan = new TimeSpan(0, 0, 5,0);
                    break;
                case TimeInterval.TEN_MIN:
                    retSpan = new TimeSpan(0, 0, 10,0);
                    break;
                case TimeInterval.FIFTEEN_MIN:
                    retSpan = new TimeSpan(0, 0, 15,0);
                    break;
                case TimeInterval.TWENTY_MIN:
                    retSpan = new TimeSpan(0, 0, 20,0);
                    break;
                case TimeInterval.THIRTY_MIN:
                    retSpan = new TimeSpan(0, 0, 30,0);
                    break;
                case TimeInterval.ONE_HOUR:
                    // Hours sit in the second position: one hour.
                    retSpan = new TimeSpan(0, 1,0,0);
                    break;
                case TimeInterval.TWO_HOUR:
                    retSpan = new TimeSpan(0, 2,0,0);
                    break;
                case TimeInterval.THREE_HOUR:
                    retSpan = new TimeSpan(0, 3,0,0);
                    break;
                case TimeInterval.FOUR_HOUR:
                    retSpan = new TimeSpan(0, 4,0,0);
                    break;
                case TimeInterval.SIX_HOUR:
                    retSpan = new TimeSpan(0, 6,0,0);
                    break;
                case TimeInterval.EIGHT_HOUR:
                    retSpan = new TimeSpan(0, 8,0,0);
                    break;
                case TimeInterval.TWELVE_HOUR:
                    retSpan = new TimeSpan(0, 12,0,0);
                    break;
                case TimeInterval.TWENTYFOUR_HOUR:
                    // Twenty-four hours expressed as one day; TotalHours is still 24.
                    retSpan = new TimeSpan(1 , 0,0,0);
                    break;
                default:
                    // Reached by any value without a case, including integers cast to the enum
                    // that name no member.
                    throw new NotImplementedException("Timespan not avaliable");
            }

            return retSpan;
        }

        /// <summary>
        /// Returns the list of time intervals that are considered for the logging channels
        /// setup.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<TimeInterval> GetChannelLoggingIntervals()
        {
            // Returns a new list on each call, from OFF and then one second up to 24 hours in
            // ascending order. The sub-second values and FOUR_HOUR are left out.
            List<TimeInterval> intervals = new List<TimeInterval>();

            intervals.Add(TimeInterval.OFF);
            intervals.Add(TimeInterval.ONE_SEC);
            intervals.Add(TimeInterval.TWO_SEC);
            intervals.Add(TimeInterval.THREE_SEC);
            intervals.Add(TimeInterval.FIVE_SEC);
            intervals.Add(TimeInterval.TEN_SEC);
            intervals.Add(TimeInterval.FIFTEEN_SEC);
            intervals.Add(TimeInterval.TWENTY_SEC);
            intervals.Add(TimeInterval.THIRTY_SEC);
            intervals.Add(TimeInterval.ONE_MIN);
            intervals.Add(TimeInterval.TWO_MIN);
            intervals.Add(TimeInterval.THREE_MIN);
            intervals.Add(TimeInterval.FIVE_MIN);
            intervals.Add(TimeInterval.TEN_MIN);
            intervals.Add(TimeInterval.FIFTEEN_MIN);
            intervals.Add(TimeInterval.TWENTY_MIN);
            intervals.Add(TimeInterval.THIRTY_MIN);
            intervals.Add(TimeInterval.ONE_HOUR);
            intervals.Add(TimeInterval.TWO_HOUR);
            intervals.Add(TimeInterval.THREE_HOUR);
            intervals.Add(TimeInterval.SIX_HOUR);
            intervals.Add(TimeInterval.EIGHT_HOUR);
            intervals.Add(TimeInterval.TWELVE_HOUR);
            intervals.Add(TimeInterval.TWENTYFOUR_HOUR);

            return intervals;
        }

        /// <summary>
        /// Fixed list of OFF plus 15 minutes up to 24 hours, again skipping FOUR_HOUR, rebuilt on
        /// every call.
        /// </summary>
        public static IEnumerable<TimeInterval> GetMessagingWindowIntervals()
        {
            List<TimeInterval> intervals = new List<TimeInterval>();
            intervals.Add(TimeInterval.OFF);
            intervals.Add(TimeInterval.FIFTEEN_MIN);
            intervals.Add(TimeInterval.THIRTY_MIN);
            intervals.Add(TimeInterval.ONE_HOUR);
            intervals.Add(TimeInterval.TWO_HOUR);
            intervals.Add(TimeInterval.THREE_HOUR);
            intervals.Add(TimeInterval.SIX_HOUR);
            intervals.Add(TimeInterval.EIGHT_HOUR);
            intervals.Add(TimeInterval.TWELVE_HOUR);
            intervals.Add(TimeInterval.TWENTYFOUR_HOUR);

            return intervals;
        }

        /// <summary>
        /// Keeps members whose duration lies in [start, end], both ends inclusive, in the order
        /// Enum.GetValues returns them (by underlying value). For start 1 min and end 5 min this
        /// yields ONE_MIN, TWO_MIN, THREE_MIN and FIVE_MIN; a start of zero also takes in OFF. If
        /// end is below start, the result is empty.
        /// </summary>
        public static IEnumerable<TimeInterval> GetIntervalRange(TimeSpan start, TimeSpan end)
        {
            List<TimeInterval> retSpan = new List<TimeInterval>();
            foreach (Object ob in Enum.GetValues(typeof(TimeInterval)))
            {
                TimeInterval test = (TimeInterval)ob;
                // ToTimeSpan runs for every member, so one unmapped member makes the whole call
                // throw.
                if (test.ToTimeSpan() >= start && test.ToTimeSpan() <= end)
                    retSpan.Add(test);
            }

            // Returned as an array, so callers get a fixed-size snapshot.
            return retSpan.ToArray();
        }
    }
}
