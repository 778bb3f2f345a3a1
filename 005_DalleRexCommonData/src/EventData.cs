/*
 * Holds a site's event records, grouped into blocks keyed by block type and channel, and turns
 * them into logging functions. Records come in through the constructors, AddEvent, the
 * AddEventDataBlock overloads or LoadXMLData. Every path except AddEvent funnels through
 * AddEventDataBlock(ArrayList, StringDictionary), which puts each entry in a get-or-create block
 * and widens the shared start and end dates. GetXMLData writes the blocks back in the element
 * layout that LoadXMLData reads, and both switch the thread culture to en-GB while they run.
 * CreateDerivedLoggingFunction walks a change-of-state block one interval at a time and passes
 * high time and state counts to a calculation delegate. CreateNonDerivedLoggingFunction emits one
 * on/off value per event.
 */
using Valmebex.Utilities;
using DalleRex.CommonLib;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for EventData.
	/// </summary>
	public class EventData
	{
		/// <summary>
		/// Shared by every instance and by the static description below to look up localized
		/// strings from this assembly's resources.
		/// </summary>
		internal static ResourceManagerEx resMan = new ResourceManagerEx("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());
		/// <summary>
		/// Static, so the value is read once when the type is first used and is shared by all
		/// instances; the FullDescription setter changes it for every EventData.
		/// </summary>
		public static string m_strDefaultEventsDescription = resMan.GetString("srEvents");
        /// <summary>
        /// Key in each block's ExtraParameters that holds its channel. ExtraParameters is a
        /// StringDictionary, which stores keys in lower case, so lookups with "channel" elsewhere
        /// in this class reach the same entry.
        /// </summary>
        public const string CHANNEL = "Channel";
		/// <summary>
		/// Culture put on the current thread while XML is read or written, so number and date text
		/// does not depend on the user's regional settings.
		/// </summary>
		public const string DEFAULT_CULTURE = "en-GB";

        /// <summary>
        /// Carries one interval's raw figures into a DerivedDataEventHandler and brings its results
        /// back. The read-only fields are inputs; Average, DataUnits and LoggingFunction are
        /// outputs the handler overwrites.
        /// </summary>
        public class DerivedDataEventArgs: EventArgs
        {
            public readonly TimeSpan Interval = new TimeSpan();
            public readonly EventDataBlockTypes EventDataBlockType = EventDataBlockTypes.Generic;
            public readonly TimeSpan HighTime = new TimeSpan();
            public readonly int HighStateCount = -1;
            public readonly int LowStateCount = -1;
            /// <summary>
            /// Sentinel left in place if a handler never sets a result.
            /// </summary>
            public double Average = -9999.99;
            public DataUnitsEnum DataUnits = DataUnitsEnum.Unknown;
            public LoggingFunctionEnum LoggingFunction = LoggingFunctionEnum.Unknown;

            public string Channel = "";
            
            /// <summary>
            /// Channel is passed in so a handler can find its own block again through
            /// GetEventDataBlock.
            /// </summary>
            public DerivedDataEventArgs(TimeSpan tsInterval, EventDataBlockTypes eEventDataBlockType, TimeSpan tsHighTime, int iHighStateCount, int iLowStateCount, string a_strChannel)
            {
                this.Interval = tsInterval;
                this.EventDataBlockType = eEventDataBlockType;
                this.HighTime = tsHighTime;
                this.HighStateCount = iHighStateCount;
                this.LowStateCount = iLowStateCount;
                this.Channel = a_strChannel;
            }
        }

        /// <summary>
        /// Create delegates of this type to pass into the CreateDerivedLoggingFunction method.
        /// </summary>
        /// <param name="sender">The EventData object</param>
        /// <param name="e">EventArgs object containing the information required by the event handler method.</param>
        /// <returns>Return True if processing was okay, False otherwise.</returns>
        public delegate bool DerivedDataEventHandler(object sender, DerivedDataEventArgs e);

		// The EventData object has a collection of data blocks, each of which is associated with a particular channel of event data.
		// Historically, there was only one channel of event data (channel 1), but the multi-channel capability is now used on some sites.
		private ArrayList m_arEventDataBlocks = new ArrayList();

		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public EventData()
			:this(new ArrayList(), EventDataBlockTypes.All, "")
		{

		}

		/// <summary>
		/// Fully Parameterised Constructor
		/// </summary>
		/// <param name="a_arEventDataEntries">An ArrayList containing Event Data records.</param>
		public EventData(ArrayList a_arEventDataEntries): this(a_arEventDataEntries, EventDataBlockTypes.Generic, "")
		{
		}


		/// <summary>
		/// Fully Parameterised Constructor.
		/// </summary>
		/// <param name="a_arEventDataEntries">An ArrayList containing Event Data records.</param>
		/// <param name="eType"></param>
		public EventData(ArrayList a_arEventDataEntries, EventDataBlockTypes eType, string a_strChannel)
		{
			// A null or empty list creates no block at all. This is why the default constructor
			// can pass the All type without reaching the exception below.
			if(a_arEventDataEntries != null && a_arEventDataEntries.Count > 0)
			{
				if (eType != EventDataBlockTypes.All)
				{
					// The temporary block only carries the entries and the channel parameter.
					// SetEventDataBlock copies the entries into blocks chosen by each entry's own
					// type and channel, and does not store this object.
					EventDataBlock objDataBlock = new EventDataBlock(a_arEventDataEntries, eType);
					objDataBlock.ExtraParameters.Add(CHANNEL, a_strChannel);
					this.SetEventDataBlock(objDataBlock);
				}
				else
				{throw new System.Exception("Cannot add new data of type all");}
			}
            // Read here because LoadXMLData needs it when no EventData element exists.
            ERROR_MESSAGE_FORMAT = resMan.GetString("srNoEventDataFound");
		}

        /// <summary>
        /// Adds a new EventDataBlock of the specified type. If the block already exists, the event is appended to that block's EventDataEntries
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="type"></param>
        /// <returns>Returns the EventDataBlock to which the event has been added so that extra parameters can be set.</returns>
        public EventDataBlock AddEvent( ChangeOfStateEventEntry evt, EventDataBlockTypes type)
        {
            // A null or empty channel matches the first block of this type, whatever channel that
            // block has.
            EventDataBlock dataBlock = GetEventDataBlock(type, evt.Channel);
            if (dataBlock == null)
            {
                dataBlock = new EventDataBlock(type);
                m_arEventDataBlocks.Add(dataBlock);
                // Makes sure the entry list exists before the Add below.
                if (dataBlock.EventDataEntries == null) { dataBlock.EventDataEntries = new ArrayList(); }
                dataBlock.ExtraParameters.Add(CHANNEL, evt.Channel);
            }
            // Unlike AddEventDataBlock, this path does not widen StartDate or EndDate.
            dataBlock.EventDataEntries.Add(evt);
            return dataBlock;
        }


        /// <summary>
        /// Passes no extra parameters, so only the entries' own type and channel decide where they
        /// go.
        /// </summary>
        public void AddEventDataBlock(ArrayList a_lstEventData)
        {
            AddEventDataBlock(a_lstEventData, null);
        }


        public void AddEventDataBlock(ArrayList a_lstEventData, StringDictionary objExtraParameters)
        {
            // Each entry is routed on its own, so one list may spread over several blocks.
            // Change-of-state entries use their DataBlockType; every other entry falls into the
            // Generic type.
            foreach (EventEntry evt in a_lstEventData)
            {
                EventDataBlockTypes eType = EventDataBlockTypes.Generic;
                EventDataBlock objData = null;
                string strChannel = "";

                if (evt is ChannelEventEntry)
                {
                    strChannel = ((ChannelEventEntry)evt).Channel;
                }


                if (evt is ChangeOfStateEventEntry)
                {
                    eType = ((ChangeOfStateEventEntry)evt).DataBlockType;
                }

                // Gets or creates the block, so the call below never works on null.
                objData = GetEventDataBlockEx(eType, strChannel);

                
                // The same parameter set is merged into every block that an entry of this list
                // reaches.
                objData.AddParameters(objExtraParameters);

                // Entries without a channel force the block's channel to blank, so later lookups
                // with an empty channel find it.
                if (evt is ChannelEventEntry)
                {
                    // Data is correctly configured
                }
                else
                {
                    // Fix the data by adding the "channel" parameter with a blank value.
                    objData.ExtraParameters[CHANNEL] = "";
                }

                objData.AddEvent(evt);

                // Widens the overall range from its sentinels: the first entry added sets both
                // ends.
                if (evt.EventTime < m_dtStart) m_dtStart = evt.EventTime;
                if (evt.EventTime > m_dtEnd) m_dtEnd = evt.EventTime;
            }
        }


        /// <summary>
        /// Merges another EventData into this one block by block, taking each block's entries and
        /// parameters with it. The source object's blocks are only read.
        /// </summary>
        public void AddEventDataBlock(EventData a_objEventData)
        {
            foreach(EventDataBlock objData in a_objEventData.EventDataBlocks)
            {
                string strChannel = objData.ExtraParameters.ContainsKey(CHANNEL) ? objData.ExtraParameters[CHANNEL]: "";
                this.AddEventDataBlock(objData.EventDataEntries, objData.ExtraParameters);
            }
        }


        /// <summary>
        /// Gives one item per block that has a channel parameter, in block order. A channel shared
        /// by blocks of different types appears more than once, and blocks with a blank channel add
        /// a blank item.
        /// </summary>
        public ArrayList Channels
        {
            get
            {
                ArrayList arChannels = new ArrayList();

                foreach (EventDataBlock objBlock in m_arEventDataBlocks)
                {
                    if (objBlock.ExtraParameters.ContainsKey(CHANNEL))
                    {
                       arChannels.Add(objBlock.ExtraParameters[CHANNEL]);
                    }
                }
                return arChannels;
            }
        }


        public ArrayList DefaultEventDataEntries
        {
            get
            {
                // Returns the first block's entries, which is the first block ever added.
                // ArrayList throws ArgumentOutOfRangeException when there are no blocks.
                return (m_arEventDataBlocks[0] as EventDataBlock).EventDataEntries;
            }
        }


        /// <summary>
        /// Gives the live list, so changes made by callers change this object.
        /// </summary>
        public ArrayList EventDataBlocks
		{
            get { return m_arEventDataBlocks; }
		}


        /// <summary>
        /// Is EventData empty?
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool B_ret = true;
                // True when there are no blocks or every block has an empty entry list; it stops
                // at the first block that has entries.
                foreach(EventDataBlock evt in EventDataBlocks)
                {
                    if(evt.EventDataEntries.Count > 0)
                    {
                        B_ret = false;
                        break;
                    }
                }
                return B_ret;
            }
        }

        /// <summary>
        /// Sentinels far in the future and past, so the first real event time replaces both. They
        /// are still in place when nothing has been loaded.
        /// </summary>
        private DateTime m_dtStart = new DateTime(2099, 1, 1);
        private DateTime m_dtEnd = new DateTime(1976, 1, 1);

        private string m_SiteName = "";

        /// <summary>
        /// Site Name this data is associated with.
        /// </summary>
        public string SiteName
        {
            get { return m_SiteName; }
            set { m_SiteName = value; }
        }

        /// <summary>
        /// Description of the Event Data. 
        /// </summary>
        public string FullDescription
        {
            // Reads and writes the static default description, not a per-instance value.
            get { return m_strDefaultEventsDescription; }
            set { m_strDefaultEventsDescription = value; }
        }

        public DateTime StartDate
        {
            get { return m_dtStart; }
            set { m_dtStart = value; }
        }

        public DateTime EndDate
        {
            get { return m_dtEnd; }
            set { m_dtEnd = value; }
        }

        /// <summary>
        /// Its DateTimeFormat is used both to parse event times in LoadXMLData and to write them in
        /// GetXMLData, so the two stay symmetric.
        /// </summary>
        LanguageConversion lcConversion = new LanguageConversion();
        /// <summary>
        /// Written into the root namespace attribute with two decimals, so this value gives "1.01".
        /// </summary>
        const double XML_VERSION = 1.01;
        const string XML_HEADER = "PWEML";

        /// <summary>
        /// Parses event XML into blocks, keeping only EventData elements of the requested type, or
        /// all of them for All. Existing blocks are not cleared, so loaded entries are added to any
        /// blocks already held. Returns true when at least one EventData element matched the type.
        /// A missing Site element or a missing EventData element throws; a FormatException while
        /// reading entries is rethrown as EventDataException. The thread culture is restored in
        /// every case.
        /// </summary>
        public bool LoadXMLData(string strXML, EventDataBlockTypes eType)
		{
			bool B_Return = false;

            // Cache the current culture and set the current culture to en-Gb in order to ensure that the parsing works as expected.
            CultureInfo ciCurrent = Thread.CurrentThread.CurrentCulture;
            // Must happen before any parsing; the finally block below restores the saved culture,
            // including when an exception is thrown.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);

            // Now do the XML load.
            try
            {
                XmlDocument xml_doc = new XmlDocument();
                // With no resolver, the document's external references such as DTDs are not
                // fetched.
                xml_doc.XmlResolver = null;
                xml_doc.LoadXml(strXML);

                // Reset the dates to default.
                m_dtStart = new DateTime(2099, 1, 1);
                m_dtEnd = new DateTime(1976, 1, 1);

                // Together with dtLastEvtTime this spreads out events that share a timestamp. Both
                // are declared outside the loops, so the run carries on across EventData elements.
                int nEvtTimeAdd = 0;
                DateTime dtLastEvtTime = DateTime.MinValue;

                // Only the first Site element supplies the site name.
                XmlNodeList xml_Nodes = xml_doc.GetElementsByTagName("Site");

                if (xml_Nodes.Count > 0)
                {
                    this.SiteName = GetXMLAttributeValue(xml_Nodes[0], "ID", "No site ID found for site");

                    // GetElementsByTagName searches the whole document, so EventData elements are
                    // gathered from anywhere, not only under the first Site.
                    XmlNodeList site_Nodes = xml_doc.GetElementsByTagName("EventData");

                    if (site_Nodes.Count > 0)
                    {
                        foreach (XmlElement objEventDataNode in site_Nodes)
                        {
                            // A missing or empty Type attribute means Generic. GetXMLData leaves
                            // the attribute out for Generic blocks, so its output reads back the
                            // same way.
                            string strType = objEventDataNode.HasAttribute("Type") ? objEventDataNode.Attributes["Type"].Value : EventDataBlockTypes.Generic.ToString();
                            if (strType.Length == 0)
                            {
                                strType = EventDataBlockTypes.Generic.ToString();
                            }
                            // The parse ignores case; a name that is not a member of the enum
                            // throws.
                            EventDataBlockTypes eFileType = (EventDataBlockTypes)Enum.Parse(typeof(EventDataBlockTypes), strType, true);

                            // Only process the data if either a) all the data is to be processed or b) the event data block has the correct type. 
                            if (eType == EventDataBlockTypes.All || eType.ToString().ToUpper() == strType.ToUpper())
                            {
                                // Every child of the EventData element is handled as one event,
                                // and its Type attribute chooses which entry class is built.
                                XmlNodeList objEventEntriesNodes = objEventDataNode.ChildNodes;

                                try
                                {
                                    ArrayList objThisBlock = new ArrayList();
                                    
                                    // This section of code reads the data from the XML
                                    foreach (XmlNode objEventNode in objEventEntriesNodes)
                                    {
                                        EventEntry objEvent = null;
                                        EventType eEvtType = (EventType)Enum.Parse(typeof(EventType), GetXMLAttributeValue(objEventNode, "Type", "Error"));

                                        switch (eEvtType)
                                        {
                                            // The data may correspond to the generic data (DataLogging, Threshold, System, Noise or Alarm) or be specific to a particular type of instrument (Change of State)
                                            case EventType.DataLogging:
                                                objEvent = new DataLoggingEventEntry();
                                                break;
                                            case EventType.Threshold:
                                                objEvent = new ThresholdEventEntry();
                                                break;
                                            case EventType.System:
                                                objEvent = new SystemEventEntry();
                                                break;
                                            case EventType.Noise:
                                                objEvent = new NoiseEventEntry();
                                                break;
                                            case EventType.Alarm:
                                                objEvent = new PhocusAlarmEventEntry();
                                                break;
                                            case EventType.ChangeOfState:
                                                // Change-of-state entries remember their block type,
                                                // which AddEventDataBlock later uses to route them
                                                // back into a block of this type.
                                                objEvent = new ChangeOfStateEventEntry();
                                                ((ChangeOfStateEventEntry)objEvent).DataBlockType = eFileType;
                                                break;
                                        }

                                        objEvent.EventType = eEvtType;
                                        string strTime = GetXMLAttributeValue(objEventNode, "Time", "Error");
                                        // Parsed with the same format info that GetXMLData uses to
                                        // write the text.
                                        objEvent.EventTime = Convert.ToDateTime(strTime, lcConversion.DateTimeFormat);

                                        // The range is widened with the time as read, before any
                                        // millisecond shift below.
                                        if (objEvent.EventTime < m_dtStart) m_dtStart = objEvent.EventTime;
                                        if (objEvent.EventTime > m_dtEnd) m_dtEnd = objEvent.EventTime;

                                        // The entry reads its own type-specific attributes from
                                        // the element.
                                        objEvent.LoadXMLData(objEventNode as XmlElement);

                                        // Each further event with the same time as the previous
                                        // one is pushed forward by one more millisecond. For
                                        // example, three events at 10:00:00 become 10:00:00.000,
                                        // .001 and .002. The saved text has whole seconds only, so
                                        // these shifts are dropped on save and rebuilt on the next
                                        // load.
                                        if (objEvent.EventTime == dtLastEvtTime)
                                        {
                                            nEvtTimeAdd++;
                                            objEvent.EventTime = objEvent.EventTime.AddMilliseconds(nEvtTimeAdd);
                                        }
                                        else
                                            nEvtTimeAdd = 0;

                                        objThisBlock.Add(objEvent);

                                        // Stores the unshifted time, so the next duplicate still
                                        // compares equal and gets the next offset.
                                        dtLastEvtTime = objEvent.EventTime.AddMilliseconds(-nEvtTimeAdd);
                                    }

                                    // Stays null for All, so no parameters are merged for such a
                                    // block.
                                    StringDictionary strExtraParameters = null;

                                    // Parameters specific to event data blocks of a particular type: e.g. Channel, ActiveHigh etc.
                                    if (eFileType != EventDataBlockTypes.All)
                                    {
                                        strExtraParameters = new StringDictionary();

                                        // Every attribute except Type, in any case, becomes a
                                        // block parameter, for example the channel or ActiveHigh.
                                        // StringDictionary lowers the keys, so lookups through
                                        // CHANNEL find them.
                                        foreach (XmlAttribute objAttr in objEventDataNode.Attributes)
                                            if (objAttr.Name.ToUpper() != "TYPE")
                                                strExtraParameters[objAttr.Name] = objAttr.Value;
                                    }

                                    // The AddEventDataBlock function adds the event record as a new event data block in an existing block depending on the block type and (if applicable) the channel.
                                    AddEventDataBlock(objThisBlock, strExtraParameters);
                                }
                                catch (FormatException)
                                {
                                    // NOTE: The FormatException should be trapped elsewhere, i.e. the strings passed in should have a 
                                    // period (.) character as the decimal seperator!
                                    throw new EventDataException(
                                       string.Format("{0}\r{1}.\r{2}\r{3}\r{4}", resMan.GetString("srFaildetoLoad"),
                                        this.SiteName, resMan.GetString("srInvalidDataFound"), resMan.GetString("srDateFormat"),
                                        resMan.GetString("srInfo")));
                                }

                                // Reached for each matching EventData element, whether or not it
                                // had any children.
                                B_Return = true;
                            }
                        }
                    }
                    else
                        throw new EDNoDataFoundException(this.SiteName, ERROR_MESSAGE_FORMAT);
                }
                else
                    throw new EventDataException(resMan.GetString("srNoSitesFound"));
            }

            finally
            {
                // Rest the culture, whatever happens.
                Thread.CurrentThread.CurrentCulture = ciCurrent;
            }

			return B_Return;
		}

        /// <summary>
        /// Message text for EDNoDataFoundException, filled in by the constructor.
        /// </summary>
        private string ERROR_MESSAGE_FORMAT;


		public string GetXMLData()
		{
			// Shows a wait cursor on the WinForms UI; the finally block puts the default cursor
			// back.
			Cursor.Current = Cursors.WaitCursor;
			
			XmlDocument objDoc = new XmlDocument();

            // Cache the current culture and set the current culture to en-Gb in order to ensure that the parsing works as expected.
            CultureInfo ciCurrent = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);

            try
            {

                // An empty object produces a document with no elements at all.
                if (!this.IsEmpty)
                {
                    XmlElement objMainNode = objDoc.AppendChild(objDoc.CreateElement(XML_HEADER)) as XmlElement;

                    // The namespace is a fixed base with the version appended in two-decimal form.
                    objMainNode.SetAttribute("xmlns", string.Format("{0}/{1:F2}", "http://www.valmebex.co.uk/dallerex", XML_VERSION));


                    XmlElement objSiteNode = objDoc.CreateElement("Site");
                    objSiteNode.SetAttribute("ID", this.SiteName);
                    objMainNode.AppendChild(objSiteNode);

                    foreach (EventDataBlock evtBlock in this.EventDataBlocks)
                    {
                        // One EventData element per block, in block order.
                        XmlElement objEventDataNode = objDoc.CreateElement("EventData");
                        // Don't set the type if the data is generic.
                        if (evtBlock.Type != EventDataBlockTypes.Generic)
                            objEventDataNode.SetAttribute("Type", evtBlock.Type.ToString());

                        // Every parameter, the channel included, is written as an attribute, with
                        // the lower-case keys that StringDictionary holds. LoadXMLData turns them
                        // back into parameters.
                        if (evtBlock.Type != EventDataBlockTypes.All)
                        {
                            foreach (DictionaryEntry obj in evtBlock.ExtraParameters)
                                objEventDataNode.SetAttribute((string)obj.Key, (string)obj.Value);
                        }

                        objSiteNode.AppendChild(objEventDataNode);

                        foreach (EventEntry evtItem in evtBlock.EventDataEntries)
                        {
                            XmlElement objEventNode = objDoc.CreateElement("EventEntry");
                            // Seconds are the finest unit written, so sub-second parts, including
                            // the duplicate shifts made by LoadXMLData, are lost.
                            objEventNode.SetAttribute("Time", evtItem.EventTime.ToString("dd/MM/yyyy HH:mm:ss", lcConversion.DateTimeFormat));
                            objEventNode.SetAttribute("Type", evtItem.EventType.ToString());

                            // The entry adds its own type-specific attributes after the common
                            // Time and Type.
                            evtItem.SaveXMLData(objEventNode);

                            objEventDataNode.AppendChild(objEventNode);
                        }
                    }
                }
            }
            finally
            {
                // Restore the current thread culture. Done here to ensure that the code always restored even if exceptions are thrown.
                Thread.CurrentThread.CurrentCulture = ciCurrent;
                Cursor.Current = Cursors.Default;
            }

			// Built only after the culture and cursor have been restored.
			return objDoc.InnerXml;
		}




		/// <summary>
		/// Returns the named attribute's value, or strError when the attribute is missing. Any
		/// exception while reading it also gives strError; XmlNode.Attributes is null for
		/// non-element nodes such as text or comments, which would otherwise throw.
		/// </summary>
		public static string GetXMLAttributeValue(XmlNode objXMLNode, string strItem, string strError)
		{
			string strReturn;
			
			try
			{
				if(objXMLNode.Attributes[strItem] != null)
				{
					strReturn = objXMLNode.Attributes[strItem].Value;
				}
				else
				{
					strReturn = strError;
				}
			}
			catch
			{
				strReturn = strError;
			}
			return strReturn;
		}


        /// <summary>
        /// Pump handler. FlowRate is a block parameter, and 0 when it is missing. High time is
        /// rounded to whole seconds, and the result is the flow scaled by the share of the interval
        /// spent high. Example: FlowRate 36, high time 450.4 s, interval 900 s gives 36 × 450 / 900
        /// = 18.
        /// </summary>
        private bool CalculateFlowRate(object sender, DerivedDataEventArgs e)
        {
            LanguageConversion lcConvert = new LanguageConversion();
            EventDataBlock objBlock = this.GetEventDataBlock( e.EventDataBlockType, e.Channel);
            double flowRate = objBlock.ExtraParameters.ContainsKey("FlowRate") ? double.Parse(objBlock.ExtraParameters["FlowRate"], lcConvert.NumberFormat) : 0.0;
            // Rounds to the nearest second before the TimeSpan is built, so 450.4 s becomes 450 s.
            TimeSpan highTime = new TimeSpan(0, 0, 0, (int)Math.Round(e.HighTime.TotalSeconds,0));
            double value = flowRate * highTime.TotalSeconds;
            // With no high time the result is 0 without dividing.
            e.Average = highTime.TotalSeconds > 0 ? value / e.Interval.TotalSeconds : 0;
            e.DataUnits = DataUnitsEnum.CubicMetresPerHour;
            e.LoggingFunction = LoggingFunctionEnum.Flow;
            return true;
        }

        /// <summary>
        /// Rain gauge handler. Low-state counts are treated as tips. Each tip's height is scaled to
        /// an hourly rate and then multiplied by 24. Example: HeightPerTip 0.2, 5 low states, 900 s
        /// interval: 0.2 × 5 × 3600 / 900 = 4, times 24 is 96.
        /// </summary>
        private bool CalculateRainfall(object sender, DerivedDataEventArgs e)
        {
            EventDataBlock objBlock = this.GetEventDataBlock(e.EventDataBlockType, e.Channel);
            // A missing HeightPerTip parameter falls back to "0.00" converted the same way, which
            // makes every result 0.
            double HeightPerTip = objBlock.ExtraParameters.ContainsKey("HeightPerTip") ? LanguageConversion.NumberSeparatorDouble(objBlock.ExtraParameters["HeightPerTip"]) :
                LanguageConversion.NumberSeparatorDouble("0.00");
            double value = HeightPerTip * (double)e.LowStateCount * 3600 / e.Interval.TotalSeconds;
            double valuePerDay = value * 24;
            e.Average = valuePerDay;
            e.DataUnits = DataUnitsEnum.MilliMetresPerDay;
            e.LoggingFunction = LoggingFunctionEnum.Rainfall;
            value = HeightPerTip * (double)e.LowStateCount * 3600 / e.Interval.TotalSeconds;
            return true;
        }

        /// <summary>
        /// Overflow handler. It packs two numbers into one value: the high-state count in the upper
        /// 32 bits and the rounded high seconds in the lower bits. Example: 3 high states and 90 s
        /// give 3 × 4294967296 + 90 = 12884901978. Stored as a double, the value stays exact while
        /// it is below 2^53.
        /// </summary>
        public bool CalculateOverflow(object sender, DerivedDataEventArgs e)
        {
            EventDataBlock objBlock = this.GetEventDataBlock(e.EventDataBlockType, e.Channel);
            TimeSpan ts = new TimeSpan(0, 0, 0, (int)Math.Round(e.HighTime.TotalSeconds, 0));
            e.Average = ((ulong)e.HighStateCount << 32) + (ulong)ts.TotalSeconds;
            e.DataUnits =  DataUnitsEnum.OnOff;
            e.LoggingFunction = LoggingFunctionEnum.Flow;

            return true;
        }

        /// <summary>
        /// Takes the channel from the block's parameters. StringDictionary returns null for a
        /// missing key.
        /// </summary>
        public LoggingFunction CreateDerivedLoggingFunction(TimeSpan tsInterval, EventDataBlock a_DataBlock)
        {
            return this.CreateDerivedLoggingFunction(tsInterval, a_DataBlock.Type, a_DataBlock.ExtraParameters[CHANNEL] );
        }

        /// <summary>
        /// Creates a logging function containing the appropriate derived data, i.e. rainfall, flow rate or
        /// event logging.
        /// </summary>
        /// <param name="tsInterval">The desired logging interval</param>
        /// <param name="eType">The type indicates which type of derived data should be calculated and returned.</param>
        /// <returns>A fully populated LoggingFunction object</returns>
        public LoggingFunction CreateDerivedLoggingFunction(TimeSpan tsInterval, EventDataBlockTypes eEventDataBlockType, string strChannel)
        {
            // Only RainGauge, Pump and Overflow have a calculation. For any other type the handler
            // stays null, and the overload below then returns null.
            DerivedDataEventHandler calcHandler = null;

            switch (eEventDataBlockType)
            {
                case EventDataBlockTypes.RainGauge:
                    calcHandler = new DerivedDataEventHandler(CalculateRainfall); 
                    break;
                case EventDataBlockTypes.Pump:
                    calcHandler = new DerivedDataEventHandler(CalculateFlowRate);
                    break;
                case EventDataBlockTypes.Overflow:
                    calcHandler = new DerivedDataEventHandler(CalculateOverflow);
                    break;
            }

            // The chosen handler is a private method of this instance, and it looks up its block
            // again by type and channel.
            return this.CreateDerivedLoggingFunction(tsInterval, eEventDataBlockType, calcHandler, strChannel);
        }

        /// <summary>
        /// Add this interval to the specified datetime.
        /// </summary>
        /// <param name="dtValue">DateTime Value to which to add</param>
        /// <param name="tsInterval">Interval to add in TimeSpan format</param>
        /// <returns>A new datetime value with the interval added.</returns>
        public DateTime AddInterval(DateTime dtValue, TimeSpan tsInterval)
        {
            // Intervals of 28 to 364 days are treated as whole calendar months: the number of
            // months is the total seconds divided by 28 days, truncated. So 30 days gives 1 month
            // and 56 days gives 2. Any other interval is added as it is.
            if (tsInterval.Days >= 28 && tsInterval.Days < 365) dtValue = dtValue.AddMonths((int)(tsInterval.TotalSeconds / (28 * 24 * 3600)));
            else dtValue = dtValue.Add(tsInterval);

            // The result stops 1 ms short, so it is the last moment inside the interval. For
            // example, 10:00 plus 15 minutes gives 10:14:59.999.
            dtValue = dtValue.AddMilliseconds(-1);

            return dtValue;
        }

        /// <summary>
        /// Creates a logging function containing the appropriate derived data, i.e. rainfall, flow rate or
        /// event logging.
        /// </summary>
        /// <param name="tsInterval">The desired logging interval</param>
        /// <param name="eType">The type indicates which type of derived data should be calculated and returned.</param>
        /// <param name="objDerivedDataEvent">An event handler that will create the required data block(s) from
        /// the raw event data.</param>
        /// <returns>A fully populated LoggingFunction object</returns>
        public LoggingFunction CreateDerivedLoggingFunction(TimeSpan tsInterval, EventDataBlockTypes eEventDataBlockType, DerivedDataEventHandler objDerivedDataEvent, string strChannel)
        {
            double dblValue = LoggingFunction.NO_VALUE;
            LoggingFunction objLogFunction = null;

            // Returns null when no handler is given.
            if (objDerivedDataEvent != null)
            {


                DateTime dtTimeStart = DateTime.MaxValue;
                DateTime dtTimeEnd = DateTime.MinValue;

                EventDataBlock objChanGenDataBlock;

                // Found by exact type and channel. An empty channel takes the first block of the
                // type.
                objChanGenDataBlock = GetEventDataBlock(eEventDataBlockType, strChannel);

                // Determine the default state of the calcualted logging function.
                bool bActiveHigh = 
                    objChanGenDataBlock.ExtraParameters.ContainsKey("ActiveHigh") ? bool.Parse(objChanGenDataBlock.ExtraParameters["ActiveHigh"]) : true;

                // For Pump and Overflow the initial state is the inverse of the first recorded state. Rain gauge data is not inverted.
                bool bInvert = eEventDataBlockType != EventDataBlockTypes.RainGauge;
                
                // ActiveHigh defaults to true; when it is false the meaning of the two levels is
                // swapped. bool.Parse throws on any text other than true or false.
                ChangeOfStateEventState eHighState = bActiveHigh ? ChangeOfStateEventState.OneHighLevel : ChangeOfStateEventState.ZeroLowLevel;
                ChangeOfStateEventState eLowState = bActiveHigh ? ChangeOfStateEventState.ZeroLowLevel : ChangeOfStateEventState.OneHighLevel;

                // The state before the first event is taken to be low, unless the first
                // change-of-state entry changes this in the scan below.
                ChangeOfStateEventState eEvtState = eLowState;

                bool bFirstRecord = true;

                // For pump and overflow, the block's last state is carried forward to the logger's
                // last read-back time found in the Generic block. This lets the final state count
                // up to the moment the data was read.
                if (eEventDataBlockType == EventDataBlockTypes.Overflow || eEventDataBlockType == EventDataBlockTypes.Pump)
                {
                    // The Generic block is looked up with an empty channel, so the first Generic
                    // block is used.
                    EventDataBlock objGenDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");

                    if (objGenDataBlock != null)
                    {
                        SystemEventEntry objLastReadBack = objGenDataBlock.GetLastReadBack();
                        if (objLastReadBack != null)
                        {
                            if (objChanGenDataBlock.EventDataEntries.Count > 0)
                            {
                                ChangeOfStateEventState state = (objChanGenDataBlock.EventDataEntries[objChanGenDataBlock.EventDataEntries.Count-1] as ChangeOfStateEventEntry).EventState;
                                // The added entry goes into the stored block itself, so it is
                                // still there after this method returns.
                                objChanGenDataBlock.EventDataEntries.Add(new ChangeOfStateEventEntry(objLastReadBack.EventTime, state, strChannel, false));
                            }
                        }
                    }
                }

                else if (eEventDataBlockType == EventDataBlockTypes.RainGauge)
                {
                    // For rain gauges a point at the read-back time is added in the active state,
                    // with no look at the last recorded state.
                    EventDataBlock objGenDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");

                    if (objGenDataBlock != null)
                    {
                        SystemEventEntry objLastReadBack = objGenDataBlock.GetLastReadBack();
                        if (objLastReadBack != null)
                        {
                            ChangeOfStateEventState state = bActiveHigh ? ChangeOfStateEventState.OneHighLevel : ChangeOfStateEventState.ZeroLowLevel;
                            objChanGenDataBlock.EventDataEntries.Add(new ChangeOfStateEventEntry(objLastReadBack.EventTime, state, strChannel, false));
                        }
                    }
                }

                // Sets the state before the first event and finds the time range from the
                // change-of-state entries only.
                foreach(EventEntry evt in objChanGenDataBlock.EventDataEntries)
                {
                    if (evt is ChangeOfStateEventEntry)
                    {
                        // For pump and overflow, the state before the data starts is taken as the
                        // opposite of the first recorded state, since the first event marks a
                        // change. Rain gauge data keeps the low default.
                        if (bFirstRecord)
                        {
                            if (bInvert)
                            {
                                eEvtState = ((evt as ChangeOfStateEventEntry).EventState == ChangeOfStateEventState.OneHighLevel) ? ChangeOfStateEventState.ZeroLowLevel : ChangeOfStateEventState.OneHighLevel;
                            }
                            bFirstRecord = false;
                        }

                        // When an empty channel is requested but the block has a non-empty
                        // channel, this comparison never matches. The range then stays at its
                        // sentinels and no values are calculated.
                        if (objChanGenDataBlock.ExtraParameters["channel"].ToUpper() == strChannel.ToUpper())
                        {
                            if (evt.EventTime < dtTimeStart) dtTimeStart = evt.EventTime;
                            if (evt.EventTime > dtTimeEnd) dtTimeEnd = evt.EventTime;
                        }
                    }
                }

                // A LastRead parameter, parsed in a fixed day-first format with invariant culture,
                // overrides the end found from the events.
                if (objChanGenDataBlock.ExtraParameters.ContainsKey("LastRead"))
                {
                    dtTimeEnd = DateTime.ParseExact(objChanGenDataBlock.ExtraParameters["LastRead"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }

                objLogFunction = new LoggingFunction();

                // The function is populated and returned even when there is no valid range; it
                // then holds no values.
                objLogFunction.PopulateDerivedLoggingFunction(this, this.SiteName, strChannel, tsInterval, eEventDataBlockType, dtTimeStart, dtTimeEnd);

                // Values are built only when at least one change-of-state entry set the range.
                if (dtTimeStart != DateTime.MaxValue && dtTimeEnd != DateTime.MinValue)
                {
                    ArrayList dblValues = new ArrayList();
                    int nCurrentEvent = 0;

                    // The first interval starts at the data start rounded down to the interval, so
                    // values line up on interval boundaries.
                    DateTime dtCurrentLoopDateTime = Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(dtTimeStart, tsInterval);
                    
                    DateTime dtMaxDateTime = dtTimeEnd;

                    DateTime dtStart = dtCurrentLoopDateTime;

                    // dtEnd is the exclusive end of the interval being calculated; events at or
                    // after it belong to later intervals.
                    DateTime dtEnd = AddInterval(dtCurrentLoopDateTime , tsInterval);

                    // One pass per interval until its start passes the end time. Each pass gives
                    // at most one value.
                    while (dtCurrentLoopDateTime <= dtMaxDateTime)
                    {
                        TimeSpan tsHighTime = TimeSpan.FromSeconds(0);
                        DateTime dtDateTimeOfThisValue = dtCurrentLoopDateTime;
                        // The first interval is measured from the first event, not from its
                        // rounded-down start, so time before the data does not count as high.
                        if (dtTimeStart > dtDateTimeOfThisValue) dtDateTimeOfThisValue = dtTimeStart;
                        int nHighStates = 0;
                        int nLowStates = 0;

                        // nCurrentEvent is not reset between intervals: each interval goes on from
                        // where the previous one stopped. This relies on entries being in time
                        // order.
                        while (nCurrentEvent < objChanGenDataBlock.EventDataEntries.Count)
                        {
                            EventEntry evt = objChanGenDataBlock.EventDataEntries[nCurrentEvent] as EventEntry;

                            // The first entry at or after dtEnd ends this interval without being
                            // consumed, so the next interval starts with it.
                            if (evt.EventTime < dtEnd)
                            {
                                ChangeOfStateEventEntry chanData = evt as ChangeOfStateEventEntry;
                                SystemEventEntry sysEvent = evt as SystemEventEntry;

                                bool bSpecialEvent = false;

                                // For pump and overflow, a System event counts as a state point
                                // when it is the first entry and a program or reprogram event, or
                                // the last entry and a read-back event. It carries the current
                                // state, so it splits the high time without changing the state.
                                if (evt.EventType == EventType.System && bInvert)
                                {
                                    bSpecialEvent = ( sysEvent.EventState == SystemEventState.LoggerProgrammed || sysEvent.EventState == SystemEventState.LoggerReprogrammed) && evt == objChanGenDataBlock.EventDataEntries[0];
                                    bSpecialEvent = bSpecialEvent || (sysEvent.EventState == SystemEventState.LoggerReadBack && evt == objChanGenDataBlock.EventDataEntries[objChanGenDataBlock.EventDataEntries.Count - 1]);

                                }

                                // Non-change-of-state entries keep the current state instead of
                                // bringing a new one.
                                ChangeOfStateEventState eState = (evt.EventType == EventType.ChangeOfState) ? chanData.EventState : eEvtState;

                                // Entries before the current interval start are consumed without
                                // being counted.
                                if (evt.EventTime >= dtCurrentLoopDateTime && (evt.EventType == EventType.ChangeOfState | bSpecialEvent))
                                {
                                    // Only log the current state if it is for the current channel
                                    if ((chanData != null && objChanGenDataBlock.ExtraParameters["channel"].ToUpper() == strChannel.ToUpper()) | bSpecialEvent)
                                    {
                                        // Rain gauge tips reach CalculateRainfall as low-state
                                        // counts.
                                        if (eState == eLowState) nLowStates++;
                                        else  if (eState == eHighState) nHighStates++;

                                        // Adds the time since the last state point if the state
                                        // being left was high. Example for 10:00 to 10:15,
                                        // starting low: high at 10:05 and low at 10:08 add 3
                                        // minutes, and with high again at 10:12 the tail step
                                        // below adds 3 more, giving 6 minutes, 2 high states and 1
                                        // low state.
                                        if (eEvtState == eHighState) tsHighTime += (evt.EventTime - dtDateTimeOfThisValue);

                                        eEvtState = eState;
                                        // The next high-time segment is measured from this event.
                                        dtDateTimeOfThisValue = evt.EventTime;
                                    }                                    
                                }
                            }
                            else
                            {
                                // We've reached an event that is beyond the end of the interval that we're calculating.
                                break;
                            }
                            nCurrentEvent++;
                        }

                        // Add on the high time of the last observed interval.
                        if (eEvtState == eHighState)
                        {
                            // The end of the calculated value must not extend beyond the end date of the calcualted logging function.
                            DateTime dtIntEndToUse = dtCurrentLoopDateTime.AddSeconds(tsInterval.TotalSeconds);

                            if (dtIntEndToUse > dtTimeEnd)
                            {
                                // Bring this back so it is the same as the dtTimeEnd value.
                                dtIntEndToUse = dtTimeEnd;
                            }

                            // Covers a high state still in force at the end of the interval. This
                            // end uses plain seconds, with no month rule and no 1 ms offset, and
                            // is capped at dtTimeEnd so no time after the data end is counted.
                            tsHighTime += (dtIntEndToUse - dtDateTimeOfThisValue);                            
                        }

                        // A fresh args object per interval, so results do not carry over between
                        // intervals.
                        DerivedDataEventArgs eventArgs = new DerivedDataEventArgs(tsInterval, eEventDataBlockType, tsHighTime, nHighStates, nLowStates, strChannel);

                        // When the handler returns false, no value is added for that interval.
                        if (objDerivedDataEvent(this, eventArgs))
                        {
                            // Units and function type come from the first successful handler call
                            // only.
                            if (((DataUnitsEnum)objLogFunction.DataUnits) == DataUnitsEnum.Unknown)
                                objLogFunction.DataUnits = new DataUnitsType(eventArgs.DataUnits);

                            if (((LoggingFunctionEnum)objLogFunction.Type) == LoggingFunctionEnum.Unknown)
                                objLogFunction.Type = new LoggingFunctionType(eventArgs.LoggingFunction);

                            dblValues.Add(eventArgs.Average);
                        }

                        // The next interval starts at this interval's AddInterval result, and the
                        // end after that is worked out from the new start.
                        dtCurrentLoopDateTime = AddInterval(dtCurrentLoopDateTime, tsInterval);
                        dtEnd = AddInterval(dtCurrentLoopDateTime, tsInterval);
                    }

                    // All values go in as one block starting at the first rounded interval start,
                    // one value per interval.
                    objLogFunction.AddLoggedDataBlock(dtStart, dblValues, (DataUnitsEnum)objLogFunction.DataUnits);
                }
            }

            return objLogFunction;
        }

        public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlock a_DataBlock)
        {
            // Uses the lower-case key, which StringDictionary treats the same as CHANNEL.
            return this.CreateNonDerivedLoggingFunction( a_DataBlock.Type, a_DataBlock.ExtraParameters["channel"]);
        }

        /// <summary>
        /// Creates an on/off logging function from the raw events of the specified type and channel.
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlockTypes eType, string strChannel)
        {
            // By default high maps to 1 and low to 0.
            double dblHigh = 1;
            double dblLow = 0;

            bool bLogicHigh = true;

            LoggingFunction objLogFunction = null;
            EventDataBlock objEvtDataBlock = this.GetEventDataBlock(eType, strChannel);

            if (objEvtDataBlock != null)
            {
                if (objEvtDataBlock.ExtraParameters.ContainsKey("ActiveHigh"))
                {
                    // Active High or Active Low (Invert Logic)
                    bLogicHigh = bool.Parse(objEvtDataBlock.ExtraParameters["ActiveHigh"]);
                }

                // Rain gauge data is always inverted, regardless of the invert logic option.
                if (!bLogicHigh || objEvtDataBlock.Type == EventDataBlockTypes.RainGauge)
                {
                    // Active-low data, and all rain gauge data, are swapped so high becomes 0 and
                    // low becomes 1. For rain gauges dblHigh is therefore always 0.
                    dblHigh = 0;
                    dblLow = 1;
                }

                if (objLogFunction == null)
                {
                    objLogFunction = new LoggingFunction();
                    // A one-second interval. Each value is added with its own event time below, so
                    // values are not spaced by this interval.
                    objLogFunction.DataInterval = new TimeSpan(TimeSpan.TicksPerSecond);
                    objLogFunction.DataUnits = new DataUnitsType(DataUnitsEnum.OnOff);
                    // A temporary block, used only to get the type's description for the name.
                    EventDataBlock objEventDataBlock = new EventDataBlock(eType);
                    objLogFunction.Name = strChannel + " " + objEventDataBlock.TypeDescription + " " + resMan.GetString("srEvents");
                    objLogFunction.IgnoreIntervalsForReadingsRetrieval = true;
                    objLogFunction.ReadingsType = new ReadingsType(ReadingsTypeEnum.Unknown);
                    objLogFunction.SiteName = this.SiteName;
                    objLogFunction.Type = new LoggingFunctionType(LoggingFunctionEnum.ChangeOfState);

                    double dblLastValue = LoggingFunction.NO_VALUE;

                    // Iterate through the event data 
                    foreach(EventEntry evtItem in objEvtDataBlock.EventDataEntries)
                    {
                        // The logic of this logging function must be manually inverted if the "invert" parameter was set to false. Otherwise, it becomes too confusing.
                        ChangeOfStateEventEntry data = evtItem as ChangeOfStateEventEntry;
                        // Entries that are not change-of-state, and states other than the two
                        // levels, give the low value.
                        double dblValue = dblLow;
                        if (data != null)
                        {
                            switch (data.EventState)
                            {
                                case ChangeOfStateEventState.OneHighLevel: dblValue = dblHigh; break;
                                case ChangeOfStateEventState.ZeroLowLevel: dblValue = dblLow; break;
                            }
                        }

                        // Each event becomes its own one-value block at the event's time, so the
                        // function is a series of state changes.
                        ArrayList dblValues = new ArrayList();
                        dblValues.Add(dblValue);
                        dblLastValue = dblValue;

                        objLogFunction.AddLoggedDataBlock(evtItem.EventTime, dblValues, (DataUnitsEnum)objLogFunction.DataUnits);
                    }

                    // RAINFALL
                    if (objEvtDataBlock.Type == EventDataBlockTypes.RainGauge)
                    {
                        // For rain gauges a point at the last read-back time is added with
                        // dblHigh, which is 0 here because of the swap above.
                        EventDataBlock objGenDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");

                        if (objGenDataBlock != null)
                        {
                            SystemEventEntry objLastReadBack = objGenDataBlock.GetLastReadBack();
                            if (objLastReadBack != null)
                            {
                                ArrayList dblValues = new ArrayList();
                                dblValues.Add(dblHigh);
                                objLogFunction.AddLoggedDataBlock(objLastReadBack.EventTime, dblValues, (DataUnitsEnum)objLogFunction.DataUnits);
                            }
                        }
                    }

                    // PUMP AND OVERFLOW
                    if (objEvtDataBlock.Type == EventDataBlockTypes.Overflow || objEvtDataBlock.Type == EventDataBlockTypes.Pump)
                    {
                        EventDataBlock objGenDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");

                        if (objGenDataBlock != null)
                        {
                            SystemEventEntry objLastReadBack = objGenDataBlock.GetLastReadBack();
                            if (objLastReadBack != null)
                            {
                                ArrayList dblValues = new ArrayList();
                                // For pump and overflow the last state is repeated at the
                                // read-back time; with no events at all, the high value is used.
                                if (dblLastValue != LoggingFunction.NO_VALUE) 
                                {
                                    dblValues.Add(dblLastValue);
                                }
                                else
                                {
                                    dblValues.Add(dblHigh);
                                }
                                objLogFunction.AddLoggedDataBlock(objLastReadBack.EventTime, dblValues, (DataUnitsEnum)objLogFunction.DataUnits);
                            }
                        }
                    }
                }

                return objLogFunction;
            }
            return null;
        }

		/// <summary>
		/// For each block, removes every entry from the first one later than dtStartDate to the end
		/// of the list. Entries at exactly dtStartDate stay, and the cut relies on entries being in
		/// time order.
		/// </summary>
		public void ClearBlocks(DateTime dtStartDate)
		{
            foreach(EventDataBlock objBlock in m_arEventDataBlocks)
            {
                int nRemoveStart = -1;

                foreach(EventEntry event_entry in objBlock.EventDataEntries)
                {
                    if (event_entry.EventTime > dtStartDate)
                    {
                        // The index is taken after the break so the inner loop is left before the
                        // list is changed.
                        nRemoveStart = objBlock.EventDataEntries.IndexOf( event_entry );
                        break;
                    }
                }

                if (nRemoveStart != -1)
                {
                    objBlock.EventDataEntries.RemoveRange(nRemoveStart, (objBlock.EventDataEntries.Count - nRemoveStart));
                }
            }
        }

        /// <summary>
        /// Returns the event data block of the specified type and channel.
        /// </summary>
        /// <param name="eType"></param>
        /// <param name="strChannel"></param>
        /// <returns></returns>
        public EventDataBlock GetEventDataBlock(EventDataBlockTypes eType, string strChannel)
        {
            // Asking for All throws, because several blocks could match.
            if (eType != EventDataBlockTypes.All)
            {
                foreach (EventDataBlock objBlock in m_arEventDataBlocks)
                {
                    // With a channel, both the channel and the type must match, and the channel
                    // comparison is case-sensitive.
                    if (strChannel != null && strChannel != "")
                    {
                        if (objBlock.ExtraParameters.ContainsKey(CHANNEL)) if (objBlock.ExtraParameters[CHANNEL] == strChannel && objBlock.Type == eType) return objBlock;
                    }
                    else
                    {
                        // With no channel, the first block of the type is returned, whatever its
                        // channel.
                        if (eType == objBlock.Type)
                            return objBlock;
                    }
                }
            }
            else
            {
                throw new Exception("Unable to return single EventDataBlock object for type 'all'");
            }

            return null;
        }

        /// <summary>
        /// Get-or-create form of GetEventDataBlock: a missing block is created with the given
        /// channel and appended, so the result is never null for types other than All.
        /// </summary>
        public EventDataBlock GetEventDataBlockEx(EventDataBlockTypes eType, string strChannel)
        {
            EventDataBlock objReturn = GetEventDataBlock(eType, strChannel);

            if (objReturn == null)
            {
                objReturn = new EventDataBlock(eType);
                objReturn.ExtraParameters[CHANNEL] = strChannel;
                m_arEventDataBlocks.Add(objReturn);
            }

            return objReturn;
        }

        /// <summary>
        /// Copies the given block's entries and parameters through AddEventDataBlock, not the block
        /// object itself. Returns true if a block of its type and channel exists afterwards. An
        /// empty entry list adds nothing, so the result then depends only on blocks already held.
        /// </summary>
        public bool SetEventDataBlock(EventDataBlock a_objEventDataBlock)
        {
            bool B_Ret = false;
            string strChannel = a_objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL) ? a_objEventDataBlock.ExtraParameters[CHANNEL] : "";
            this.AddEventDataBlock(a_objEventDataBlock.EventDataEntries, a_objEventDataBlock.ExtraParameters);

            EventDataBlock objThisData = this.GetEventDataBlock(a_objEventDataBlock.Type, strChannel);

            if ( objThisData != null ) B_Ret = true;

            return B_Ret;
        }

        /// <summary>
        /// Removes at most one block and reports whether it did. All removes nothing and returns
        /// false.
        /// </summary>
        public bool RemoveEventDataBlock(EventDataBlockTypes eType, string strChannel)
        {
            bool B_Ret = false;

            if (eType != EventDataBlockTypes.All)
            {
                foreach (EventDataBlock objBlock in m_arEventDataBlocks)
                {
                    // With a channel, type and channel must both match.
                    if (strChannel != null && strChannel != "")
                    {
                        if (objBlock.ExtraParameters.ContainsKey(CHANNEL)) if (objBlock.ExtraParameters[CHANNEL] == strChannel && objBlock.Type == eType)
                            {
                                // Leaving the loop right after Remove avoids going on with an
                                // enumerator over a list that has changed.
                                m_arEventDataBlocks.Remove(objBlock);
                                B_Ret = true;
                                break;
                            }
                    }
                    else
                    {
                        // With no channel, the first block with no channel or a blank channel is
                        // removed; the type is not checked in this branch.
                        if (!objBlock.ExtraParameters.ContainsKey(CHANNEL))
                        {
                            m_arEventDataBlocks.Remove(objBlock);
                            B_Ret = true;
                            break;
                        }
                        else if (objBlock.ExtraParameters[CHANNEL] == "")
                        {
                            m_arEventDataBlocks.Remove(objBlock);
                            B_Ret = true;
                            break;
                        }
                    }
                }
            }

            return B_Ret;
        }


        /// <summary>
        /// Retrieve the number of events for the specified type and event state between the specified start times. Channel variable can be null.
        /// </summary>
        /// <param name="eType">The Event Data Block Type</param>
        /// <param name="eEventState">The Change of State Event Type</param>
        /// <param name="dtStart">The Start Date</param>
        /// <param name="dtEnd">The End Date</param>
        /// <param name="a_strChannel">Channel Desired (optional)</param>
        /// <returns>A count of the number of events satisfied.</returns>
        public int GetEventCountForInterval(EventDataBlockTypes eType, ChangeOfStateEventState eEventState, DateTime dtStart, DateTime dtEnd, string a_strChannel)
        {
            // Counts change-of-state entries in the half-open range from dtStart up to dtEnd that
            // are in the requested state. A null channel picks the first block of the type.
            int nCounter = 0;
            EventDataBlock objBlock = this.GetEventDataBlock(eType, a_strChannel);

            foreach (EventEntry evt in objBlock.EventDataEntries)
			{
				if (evt is ChangeOfStateEventEntry)
				{
					// Entries before dtStart are skipped, and the first change-of-state entry at
					// or after dtEnd ends the scan, which relies on entries being in time order.
					if (evt.EventTime >= dtStart)
						if (evt.EventTime < dtEnd)
						{
							if (evt.EventTime >= dtStart && (evt as ChangeOfStateEventEntry).EventState == eEventState) nCounter++;
						}
						else
						{
							break;
						}
				}
			}

			return nCounter;
		}
	}

}
