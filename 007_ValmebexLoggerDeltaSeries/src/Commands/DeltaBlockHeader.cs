using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;
using System;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Shared type for events and data streams - used to quick determine which channel and on what date these items are for.
    /// </summary>
    public class DeltaBlockHeader : DeltaCommand
    {
        /// <summary>
        /// Every block header begins with the channel (index 0) and then the date (index 1).
        /// Subclasses add their own fields from index 2 on.
        /// </summary>
        public DeltaBlockHeader(string a_strCommandPrefix)
			: base(a_strCommandPrefix, "", "")
		{
			this.IsReadOnly = true;
			//#6/6/14	* 11:20:25,23.41,22.39
			this.Fields.Add(new FieldString());
			this.Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));	
		}		

        public ChannelIndex Channel
        {
            // Converts the raw channel text, such as "LKS", into a ChannelIndex.
            get{ return ChannelIndex.FromString(Fields[0].ToString()); }
        }

        public DateTime Date
        {
            get { return (Fields[1] as FieldDateTime).Value; }
        }
    }
}
