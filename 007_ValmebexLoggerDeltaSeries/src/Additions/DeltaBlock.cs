using System;
using Valmebex.Logger.DeltaSeries.Commands;
namespace Valmebex.Logger.DeltaSeries.Additions
{
    /// <summary>
    /// A compressed block of data in a .txt file.
    /// </summary>
    public abstract class DeltaBlock
    {
        /// <summary>
        /// Value incicating no data has been recorded by the logger.
        /// </summary>
        public const float NoDataValue = float.MaxValue;

        /// <summary>
        /// The header belonging to this block.
        /// </summary>
        protected DeltaBlockHeader m_blockHeader;

        /// <summary>
        /// The channel reporting the data for this block.
        /// </summary>
        public ChannelIndex Channel { get { return m_blockHeader.Channel; } }

        /// <summary>
        /// The time this block started recording.
        /// </summary>
        public virtual DateTime StartTime { get { return m_blockHeader.Date; } }

        /// <summary>
        /// Creates a new Block of data. 
        /// </summary>
        /// <param name="a_blockHeader">The associated header command of this block</param>
        public DeltaBlock(DeltaBlockHeader a_blockHeader)
        {
            // The header is stored as given, with no null check. Channel and StartTime read
            // through it, so a null header fails only when those are first read.
            m_blockHeader = a_blockHeader;
        }

 
        /// <summary>
        /// Parses raw bytes into this block. Does nothing by default.
        /// </summary>
        /// <param name="bytes">The raw bytes of the block</param>
        public virtual void ParseBlock(byte[] bytes)
        {
        }
    }
}
