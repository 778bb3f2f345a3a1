using Valmebex.Logger.DeltaSeries.Commands;
using DalleRex.CommonData;
using System;
using System.Collections.Generic;
namespace Valmebex.Logger.DeltaSeries.Additions
{

    /// <summary>
    /// One timed event. Time is an offset from the block's start, not an absolute time.
    /// </summary>
    public class EventStamp
    {
        /// <summary>
        /// Time from startime to event flank
        /// </summary>
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// Old event stamps stored exact state transition but new ones do so on the falling edge. 
        /// </summary>
        public Int32 EventState { get; private set; } 

        /// <summary>
        /// Creates a new EventStamp with an Event number and pre-translated time before the start date of the Blockto use.
        /// </summary>
        /// <param name="a_time"></param>
        /// <param name="a_eventState"></param>
        public EventStamp(TimeSpan a_time, Int32 a_eventState)
        {
            // The time decoded from the file is whole seconds plus hundredths, so sub-second
            // precision is 10 ms.
            Time = a_time;
            // The decoder passes a single bit here, so the value is 0 or 1.
            EventState = a_eventState;
        }
    }

    /// <summary>
    /// Holds the event stamps that follow an event header. The header cast in Header assumes an
    /// EventBlockHeader was passed in.
    /// </summary>
    public class DeltaEventBlock : DeltaBlock
    {

        /// <summary>
        /// List of unconverted uncompressed values
        /// </summary>
        public List<EventStamp> EventStamps { get; private set; } 

        /// <summary>
        /// DeltaBlockHeader of this block.
        /// </summary>
        public EventBlockHeader Header { get { return (EventBlockHeader) m_blockHeader; } }

        /// <summary>
        /// Creates a new Block of data. 
        /// </summary>
        /// <param name="a_blockHeader">The associated header command of this block</param>
        public DeltaEventBlock(DeltaBlockHeader a_blockHeader):base(a_blockHeader)
        {
            // Starts empty. The file decoder appends stamps until the next header.
            EventStamps = new List<EventStamp>();
        }
    }
}
