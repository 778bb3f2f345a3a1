using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Event data report, used to delcare the start of a datablock
    /// </summary>
    public class EventBlockHeader : DeltaBlockHeader
    {
        /// <summary>
        /// The quote character marks an event block. Indices 2 to 4 follow the base's channel and
        /// date fields.
        /// </summary>
        public EventBlockHeader() : base("\"")
        {
            //#6/6/2014	* 11:20:25,23.41,22.39
            Fields.Add(new FieldEventTypeEnum());
            Fields.Add(new FieldFloat());
			// Index 4 gives the channel's default state, read as active-high.
			Fields.Add(new FieldFlag());
        }

        public FieldEventTypeEnum EventType //the type of event
        {
            get { return this.Fields[2] as FieldEventTypeEnum; }
        }

        public FieldFloat EventValue //holds raw received data report from the logger
        {
            get { return this.Fields[3] as FieldFloat; }
        }
		//4 default channel state
		public FieldFlag ActiveHigh
		{
			// Must match the third field added in the constructor.
			get { return this.Fields[4] as FieldFlag; }
		}
    }
}
