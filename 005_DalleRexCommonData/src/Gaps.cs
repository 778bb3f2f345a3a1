/*
 * Tracks the periods missing from one logging function's data and turns them into request times.
 * AddGap goes through JoinGaps, which removes each stored period that overlaps the new range and
 * for which Join on that range returns true, then appends the range. GapPeriods therefore stays in
 * the order ranges were added, not time order. GapDates and SplitToIntervals both walk that list
 * backwards and step back from each period's end, by one day or by 96 logging intervals.
 * GetGapsInScope clips every period against a scope and returns a new instance with the same name,
 * channel, interval and type.
 */
using System;
using System.Collections.Generic;

using DalleRex.CommonData;

namespace DalleRex.CommonData
{
    public class Gaps
    {
        #region private fields

        private string m_LoggingFunctionName;
        private TimeSpan m_LoggingInterval;
        private List<DateRange> m_GapPeriods;
        private string m_Channel;
        private LoggingFunctionType m_Type;

        #endregion

        #region public properties

        public string LoggingFunctionName { get { 
            return m_LoggingFunctionName; 
            } 
            set { 
            m_LoggingFunctionName = value; 
            } 
        }
        public TimeSpan LoggingInterval { get { 
            return m_LoggingInterval; 
            } 
            set { 
            m_LoggingInterval = value; 
            } 
        }
        public List<DateRange> GapPeriods { get { 
            return m_GapPeriods; 
            } 
            set { 
                m_GapPeriods = value; 
            } 
        }
        public LoggingFunctionType Type { get { return m_Type; } set { m_Type = value; } }
        public string Channel { get { return m_Channel; } set { m_Channel = value; } }

        /// <summary>
        /// Returns the midnights from which each day of a gap should be fetched. A day maps to its
        /// own midnight only if it is not before m_Start and lies within 15 minutes after midnight;
        /// otherwise it maps to the next midnight. Example: a gap from 10:00 on day 1 to 12:00 on
        /// day 3 yields day 4, day 3 and day 2. Duplicates across gaps are dropped.
        /// </summary>
        public List<DateTime> GapDates {
            get {
                List<DateTime> firstTimes = new List<DateTime>();
                if (m_GapPeriods.Count > 0) {
                    List<DateRange> clone = new List<DateRange>(GapPeriods);
                    clone.Reverse();
                    foreach (DateRange gap in clone) {
                        for (DateTime thisDay = gap.m_End; thisDay.Date >= gap.m_Start.Date; thisDay = thisDay.AddDays(-1)) {
                            DateTime firstTime = thisDay >= gap.m_Start && thisDay.TimeOfDay.TotalMinutes <= 15 ? thisDay.Date : thisDay.Date.AddDays(1);
                            if (!firstTimes.Contains(firstTime)) firstTimes.Add(firstTime);
                        }
                    }
                }
                return firstTimes;
            }
        } 
        #endregion

        #region constructors

        /// <summary>
        /// Defaults to an empty name, which leaves Channel empty, a 15-minute interval and the Flow
        /// type.
        /// </summary>
        public Gaps() : this("", TimeSpan.FromMinutes(15), new LoggingFunctionType(LoggingFunctionEnum.Flow)) { }
        public Gaps(LoggingFunction selectedLogFun) : this(selectedLogFun.FullDescription, selectedLogFun.DataInterval, selectedLogFun.Type) { }
        /// <summary>
        /// Channel is the last space-separated word of the name, so "Flow Channel 3" gives "3". A
        /// null name throws at Split.
        /// </summary>
        public Gaps(string strLoggingFunctionName, TimeSpan tsInterval, LoggingFunctionType lfType) {
            m_LoggingFunctionName = strLoggingFunctionName;
            string[] lstrLFName = m_LoggingFunctionName.Split(' ');
            m_Channel = lstrLFName[lstrLFName.Length - 1];
            m_LoggingInterval = tsInterval;
            m_Type = lfType;

            m_GapPeriods = new List<DateRange>();
        } 
        #endregion

        #region public methods

        public void AddGap(DateRange drGapRange) {
            JoinGaps(drGapRange);
        }
        public void AddGap(DateTime dtGapStart, DateTime dtGapEnd) {
            AddGap(new DateRange(dtGapStart, dtGapEnd));
        }
        public void AddGap(DateTime dtGapStart, TimeSpan tsInterval) {
            AddGap(dtGapStart, dtGapStart + tsInterval);
        }
        public bool LogFunctionEquals(Gaps comparedGap) {
            return LogFunctionEquals(comparedGap.LoggingFunctionName);
        }
        public bool LogFunctionEquals(string strLoggingFunctionName) {
            return LoggingFunctionName.Equals(strLoggingFunctionName);
        }
        public List<DateTime> SplitToIntervals() {
            List<DateTime> ldtGapStartTimes = new List<DateTime>();
            List<DateRange> ldrGaps = new List<DateRange>();
            // A chunk is 96 intervals long, which is exactly 24 hours with the 15-minute default.
            long curTicks = m_LoggingInterval.Ticks*96;
            List<DateRange> g = new List<DateRange>(GapPeriods);
            g.Reverse();
            foreach (DateRange drGap in g) {
                for (DateTime tTime = drGap.m_End; tTime > drGap.m_Start; tTime = tTime.AddTicks(-curTicks)) {
                    // Each chunk starts one interval after the next step point and ends at tTime.
                    // With a 15-minute interval and tTime at 12:00, the chunk runs from 12:15 the
                    // day before to 12:00.
                    DateRange cGap = new DateRange(tTime.AddTicks(-curTicks).AddTicks(m_LoggingInterval.Ticks), tTime);
                    if (!ldrGaps.Contains(cGap)) {
                        // A chunk that overlaps one already kept is not added. Instead, tTime
                        // moves to the end of the first such chunk, so after the loop step the
                        // next candidate ends one chunk before it.
                        List<DateRange> lsTemp = RangeOverlaps(ldrGaps, cGap);
                        if (lsTemp != null && lsTemp.Count > 0) foreach (DateRange drOverlappedRange in lsTemp) {
                                tTime = drOverlappedRange.m_End;
                                break;
                            }
                        else ldrGaps.Add(cGap);
                    }
                }
            }
            // Returns the distinct chunk ends in the order the chunks were kept.
            foreach (DateRange drGap in ldrGaps) if ( !ldtGapStartTimes.Contains(drGap.m_End) ) ldtGapStartTimes.Add(drGap.m_End);
            return ldtGapStartTimes;
        }
        /// <summary>
        /// Periods for which Smallest returns null are left out, and the copy gets its own new
        /// list.
        /// </summary>
        public Gaps GetGapsInScope(DateRange scope) {
            DateRange lsTemp;
            List<DateRange> newRange = new List<DateRange>();
            foreach (DateRange drGap in GapPeriods) {
                lsTemp = drGap.Smallest(scope);
                if (lsTemp != null) newRange.Add(lsTemp);
            }
            return CopyNewRange(newRange);
        }
        #endregion

        #region private methods

        private List<DateRange> RangeOverlaps(DateRange drGapRange) {
            return RangeOverlaps(GapPeriods, drGapRange);
        }
        /// <summary>
        /// Returns an empty list, never null, holding every period in ldrToLookIn that
        /// drGapRange.Overlaps, in list order.
        /// </summary>
        private List<DateRange> RangeOverlaps(List<DateRange> ldrToLookIn, DateRange drGapRange) {
            List<DateRange> lsOverlaps = new List<DateRange>();
            foreach (DateRange drGap in ldrToLookIn) {
                if (drGapRange.Overlaps(drGap)){
                    lsOverlaps.Add(drGap);
                }
            }
            return lsOverlaps;
        }
        private void JoinGaps(DateRange drGapRange) {
            // The loop walks a separate overlap list, so removing entries from GapPeriods inside
            // it does not disturb the enumeration.
            List<DateRange> lsOverlapedGaps = RangeOverlaps(drGapRange);
            foreach (DateRange drGap in lsOverlapedGaps) {
                if (drGapRange.Join(drGap)) GapPeriods.Remove(drGap);
            }
            // The range is appended even when nothing overlapped, so new periods always land at
            // the end.
            GapPeriods.Add(drGapRange);
        }
        private void SplitGaps(DateRange drGapRange, List<DateRange> lsOverlapingGaps) {
        
        }
        /// <summary>
        /// The parameterless constructor runs first, and then the initializer replaces all five
        /// values with this instance's.
        /// </summary>
        private Gaps CopyNewRange(List<DateRange> newRange) {
            return new Gaps {
                Channel = this.Channel,
                GapPeriods = newRange,
                LoggingFunctionName = this.LoggingFunctionName,
                LoggingInterval = this.LoggingInterval,
                Type = this.Type
            };
        }
        #endregion


        #region object methods
        public override bool Equals(object obj) {
            // Null or a non-Gaps object gives false.
            if (obj is Gaps) return (this == (obj as Gaps));
            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public static bool operator ==(Gaps firstGapRange, Gaps secondGapRange) {
            // Two nulls are equal, and one null is never equal to a non-null instance.
            if ((object)firstGapRange == null || (object)secondGapRange == null) return (((object)firstGapRange == null) && ((object)secondGapRange == null));
            // Names must match exactly, and periods must be equal pair by pair in the same order.
            // The same periods added in a different order compare unequal.
            if (firstGapRange.LoggingFunctionName.Equals(secondGapRange.LoggingFunctionName)) {
                if (firstGapRange.GapPeriods.Count == secondGapRange.GapPeriods.Count) {
                    bool lbEquals = true;
                    for (int i = 0; i < firstGapRange.GapPeriods.Count; i++) { lbEquals &= firstGapRange.GapPeriods[i].Equals(secondGapRange.GapPeriods[i]); }
                    return lbEquals;
                }
            }
            return false;
        }
        public static bool operator !=(Gaps firstGapRange, Gaps secondGapRange) {
            return !(firstGapRange == secondGapRange);
        }
        #endregion
    }
}
