using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Commands;
namespace Valmebex.Logger.DeltaSeries.Additions
{
    /// <summary>
    /// Holds regular samples decoded from three characters each, plus an optional footer.
    /// </summary>
    public class DeltaDataBlock : DeltaBlock
    {
        /// <summary>
        /// List of unconverted uncompressed values
        /// </summary>
        public List<float> Values { get { return m_values; } }
        /// <summary>
        /// Samples keep their file order. No data is stored as decoded, not filtered.
        /// </summary>
        List<float> m_values = new List<float>();


        /// <summary>
        /// True if this block has a StopTransfer command at the end. This is neccessary as it can break on old firmeware.
        /// </summary>
        public bool HasFooter { get; private set; }

        /// <summary>
        /// A footer object always exists, even before parsing. HasFooter, not null, tells whether
        /// one was read.
        /// </summary>
        DataBlockFooter m_blockFooter = new DataBlockFooter();

        /// <summary>
        /// override of the start time taking into account time interval for multi-sample blocks
        /// </summary>
        public override DateTime StartTime 
        { 
            // The header's date and time parts are combined, then one interval is added. For
            // example, 2:00 with a 15-minute interval gives 2:15 as the first sample time.
            get 
            {
                // Only the calendar date is kept here, so any time part of Date is discarded in
                // favour of Header.Time.
                DateTime date = new DateTime(m_blockHeader.Date.Year, m_blockHeader.Date.Month, m_blockHeader.Date.Day);
                date = date.Add((m_blockHeader as DataBlockHeader).Time.TimeOfDay);
                // Assumes the header is a DataBlockHeader. Any other header type makes the as-cast
                // null and throws here.
                date = date.Add(TimeIntervalClass.ToTimeSpan((m_blockHeader as DataBlockHeader).Interval));
                return date;
            } 
        }

        /// <summary>
        /// DeltaBlockHeader of this block.
        /// </summary>
        public DataBlockHeader Header { get { return (DataBlockHeader) m_blockHeader; } }

        /// <summary>
        /// DataBlockFooter of this block.
        /// </summary>
        public DataBlockFooter Footer { get { return m_blockFooter; } }

        /// <summary>
        /// Creates a new Block of data. 
        /// </summary>
        /// <param name="a_datablock">The associated header command of this block</param>
        public DeltaDataBlock(DataBlockHeader a_datablock):base(a_datablock)
        {
            // Stays false until the footer's Parsed event fires.
            HasFooter = false;
            // The handler is attached once per block, so HasFooter flips only after this block's
            // footer parses.
            m_blockFooter.Parsed += new EventHandler<CommandParsedEventArgs>(m_blockFooter_Parsed);
        }

        void m_blockFooter_Parsed(object sender, CommandParsedEventArgs e)
        {
 	        // Set when the footer raises Parsed, which the decoder triggers through Footer.Parse.
 	        HasFooter = true;
        }

        /// <summary>
        /// Converts data in this block to double for graphing if needed
        /// </summary>
        /// <returns>List<double> of the values</returns>
        public double[] ConvertToDoubles()
        {
            // Widening float to double is exact. NoDataValue stays float.MaxValue as a double.
            return Values.ConvertAll(new Converter<float, double>(FloatToDouble)).ToArray();
        }

        static double FloatToDouble(float value)
        {
            return (double) value;
        }
    }
}
