/*
 * Maps a logging interval to the shorter interval at which analogue inputs are sampled, using a
 * fixed table built once in the constructor. GetSamplePeriod is a plain lookup into that table.
 */
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    public class AnalogueSamplePeriod
    {
        public AnalogueSamplePeriod()
        {

            // Each value is no longer than its key, and longer log intervals share coarser
            // periods. For example, TEN_SEC gives TWO_SEC, everything from ONE_HOUR to FOUR_HOUR
            // gives FIVE_MIN, and OFF maps to itself.
            this.dictionary = new Dictionary<TimeInterval, TimeInterval>(){
                { TimeInterval.OFF, TimeInterval.OFF},
            {TimeInterval.ONE_SEC,      TimeInterval.ONE_SEC},
            {TimeInterval.TWO_SEC,      TimeInterval.ONE_SEC},
            {TimeInterval.THREE_SEC,    TimeInterval.ONE_SEC},
            {TimeInterval.FIVE_SEC,     TimeInterval.ONE_SEC},
            {TimeInterval.TEN_SEC,      TimeInterval.TWO_SEC},
            {TimeInterval.FIFTEEN_SEC,  TimeInterval.THREE_SEC},
            {TimeInterval.TWENTY_SEC,   TimeInterval.FIVE_SEC},
            {TimeInterval.THIRTY_SEC,   TimeInterval.FIVE_SEC},
            {TimeInterval.ONE_MIN,      TimeInterval.TEN_SEC},
            {TimeInterval.TWO_MIN,      TimeInterval.TWENTY_SEC},
            {TimeInterval.THREE_MIN,    TimeInterval.THIRTY_SEC},
            {TimeInterval.FIVE_MIN,     TimeInterval.ONE_MIN},
            {TimeInterval.TEN_MIN,      TimeInterval.TWO_MIN},
            {TimeInterval.FIFTEEN_MIN,  TimeInterval.THREE_MIN},
            {TimeInterval.TWENTY_MIN,   TimeInterval.FIVE_MIN},
            {TimeInterval.THIRTY_MIN,   TimeInterval.FIVE_MIN},
            {TimeInterval.ONE_HOUR,     TimeInterval.FIVE_MIN},
            {TimeInterval.TWO_HOUR,     TimeInterval.FIVE_MIN},
            {TimeInterval.THREE_HOUR,   TimeInterval.FIVE_MIN},
            {TimeInterval.FOUR_HOUR,    TimeInterval.FIVE_MIN},
            {TimeInterval.SIX_HOUR,     TimeInterval.FIFTEEN_MIN},
            {TimeInterval.TWELVE_HOUR,  TimeInterval.FIFTEEN_MIN},
            {TimeInterval.TWENTYFOUR_HOUR,  TimeInterval.FIFTEEN_MIN},
            
            };
        }

        /// <summary>
        /// The table is assigned only in the constructor and never changed afterwards.
        /// </summary>
        private Dictionary<TimeInterval, TimeInterval> dictionary { get; set; }

        public TimeInterval GetSamplePeriod(TimeInterval logInterval)
        {
            // A TimeInterval missing from the table makes the Dictionary indexer throw
            // KeyNotFoundException. For example, ONE_MIN returns TEN_SEC.
            return this.dictionary[logInterval];
        }
    }
}
