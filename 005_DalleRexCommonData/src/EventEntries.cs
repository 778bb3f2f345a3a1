/*
 * Models logger events and groups of them: an EventDataBlock holds an ordered list of EventEntry
 * objects, a block type and free-form string parameters, and each concrete entry subclass carries
 * the fields of one event kind. Each entry builds its display text in GetDescription, mostly from
 * localized strings in EventData.resMan, and ToString puts the event time in front of that text.
 * Entries persist themselves as attributes (and, for PhocusAlarmEventEntry, as child elements) of
 * an XmlElement through paired LoadXMLData and SaveXMLData overrides, and each override calls the
 * base version first and returns its result. State enums are stored by member name, so those names
 * are part of the saved format.
 */
namespace DalleRex.CommonData
{
	using DalleRex.CommonLib;
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Resources;
	using System.Xml;

	/// <summary>
	/// Container for one group of events; entries stay in insertion order, and GetLastReadBack
	/// relies on that order rather than on EventTime.
	/// </summary>
	public class EventDataBlock
	{
		/// <summary>
		/// Meant for EventEntry objects added through AddEvent, but as an untyped ArrayList it
		/// accepts any object; the setter and the constructor can also install a caller's list,
		/// which the block then shares with that caller.
		/// </summary>
		private ArrayList m_arEventDataEntries = new ArrayList();
		public ArrayList EventDataEntries
		{
			get
			{
				return m_arEventDataEntries;
			}
			set
			{
				m_arEventDataEntries = value;		
			}
		}
		/// <summary>
		/// Selects the name TypeDescription returns; as a public field it can change at any time
		/// after construction.
		/// </summary>
		public EventDataBlockTypes Type = EventDataBlockTypes.Generic;
		/// <summary>
		/// Created on the first read of ExtraParameters, so a block that never touches its
		/// parameters carries no dictionary.
		/// </summary>
		private StringDictionary m_ExtraParameters = null;
		public StringDictionary ExtraParameters
		{
			get
			{
				if(m_ExtraParameters == null)
				{
					m_ExtraParameters = new StringDictionary();
				}
				return m_ExtraParameters;
			}
		}

		/// <summary>
		/// RainGauge, Pump and Overflow map to resource strings; every other type (Generic,
		/// Unknown, All) falls back to the enum member name, for example "Generic".
		/// </summary>
		public string TypeDescription
		{
			get 
			{
				string strResult = Type.ToString();
				switch(Type)
				{				
					case EventDataBlockTypes.RainGauge:
						strResult = EventData.resMan.GetString("srRainGauge");
						break;
					case EventDataBlockTypes.Pump:
						strResult = EventData.resMan.GetString("srPump");
						break;
					case EventDataBlockTypes.Overflow:
						strResult = EventData.resMan.GetString("srOverflow");
						break;
				}
				return strResult;
			}
		}

		/// <summary>
		/// Constructor
		/// Creates the EventDataBlock from Arraylist or an empty block
		/// </summary>
		public EventDataBlock(ArrayList a_arEventDataEntries, EventDataBlockTypes eEventDataBlockType)
		{
			// The list is stored by reference, not copied, so later changes made through the
			// caller's reference show up in this block; null becomes an empty list, which keeps
			// AddEvent and GetLastReadBack from meeting a null list.
			m_arEventDataEntries = a_arEventDataEntries;
			if(m_arEventDataEntries == null)	m_arEventDataEntries = new ArrayList();
			Type = eEventDataBlockType;
		}
		public EventDataBlock(EventDataBlockTypes eEventDataBlockType) : this(null, eEventDataBlockType)
		{
		}
		public void AddEvent(EventEntry ent)
		{
			EventDataEntries.Add(ent);
		}
		/// <summary>
		/// StringDictionary compares keys case-insensitively, so adding "Site" after "site"
		/// replaces the earlier value instead of adding a second entry.
		/// </summary>
		public void AddParameter(string name, string val)
		{
			this.ExtraParameters[name] = val;
		}
		/// <summary>
		/// Copies every non-null value of another dictionary into this block's parameters,
		/// overwriting values under keys that already exist.
		/// </summary>
		public void AddParameters(StringDictionary parameters)
		{
			try
			{
				if(parameters == null)	return;
				// Copying a dictionary into itself would write into the collection while foreach
				// walks it, so the call stops there; reading ExtraParameters for this check also
				// creates this block's dictionary if it did not exist yet.
				if(parameters == this.ExtraParameters)	return;
				foreach(object o in parameters)
				{
					if(o is DictionaryEntry)
					{
						DictionaryEntry de = (DictionaryEntry)o;
						// Entries whose value is null are skipped instead of being stored.
						if(de.Value != null)
						{
							AddParameter(de.Key.ToString(), de.Value.ToString());
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Failures are shown to the user in a modeless message box and not rethrown, so
				// the caller gets no signal that some parameters may not have been copied.
				ModelessMessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Return latest readback from datablock list 
		/// </summary>
		public SystemEventEntry GetLastReadBack()
		{
			SystemEventEntry result = null;
			// Walks from the end so the first match is the most recently added readback; returns
			// null for an empty list or one with no SystemEventEntry in LoggerReadBack state.
			// Example: [readback A, pump event, readback B] returns B.
			for(int i=m_arEventDataEntries.Count-1; i>=0; i--)
			{
				if(m_arEventDataEntries[i] is SystemEventEntry)
				{
					if(((SystemEventEntry)m_arEventDataEntries[i]).EventState == SystemEventState.LoggerReadBack)
					{
						result = (SystemEventEntry)m_arEventDataEntries[i];
						break;
					}
				}
			}
			return result;
		}
		// this parse antypes for string comparing
		public static EventDataBlockTypes Parse(string a_strEventDataBlockType)
		{
			// The input is first looked up as a resource key with the "sr" prefix, so it matches
			// names like "RainGauge". If that lookup gives no text, spaces are removed and
			// the lookup is retried, so "Rain Gauge" also resolves.
			string strText = EventData.resMan.GetString(string.Format("{0}{1}", "sr", a_strEventDataBlockType));
			// The retry runs when the first lookup returns null or an empty string.
			if(strText == null || strText.Length == 0)
			{
				a_strEventDataBlockType = a_strEventDataBlockType.Replace(" ", "");
				strText = EventData.resMan.GetString(string.Format("{0}{1}", "sr", a_strEventDataBlockType));
			}

			// Anything that resolves to none of the three names, including a lookup that gave
			// null, stays Generic.
			EventDataBlockTypes eResultType = EventDataBlockTypes.Generic;
			string[] strArray = new string[]{
								EventData.resMan.GetString("srRainGauge"),
								EventData.resMan.GetString("srPump"),
								EventData.resMan.GetString("srOverflow"),
							};

			// The index maps to the enum by position: i = 0, 1, 2 give (1+i) = RainGauge, Pump,
			// Overflow, which follow Generic (0) in the declaration; ToUpper makes the match
			// case-insensitive. Example: "Rain Gauge" first looks up "srRain Gauge"; if that has
			// no text, the retry uses "srRainGauge", whose text equals strArray[0], giving
			// (EventDataBlockTypes)1, RainGauge. The loop does not stop on a match, so if two
			// resource texts were equal the later index wins.
			for(int i = 0; i < strArray.Length; i++)
				if (strText != null && strText.ToUpper() == strArray[i].ToUpper())
					eResultType = (EventDataBlockTypes)(1+i);

			return eResultType;
		}
	}

	/// <summary>
	/// Parse casts 1+i to this type, so RainGauge, Pump and Overflow must stay at values 1, 2 and 3
	/// in that order; reordering them silently changes what Parse returns.
	/// </summary>
	public enum EventDataBlockTypes
	{
		Generic,		
		RainGauge,
		Pump,		
		Overflow,
		Unknown,
		All
	}
			
	/// <summary>
	/// Base for every event kind; subclasses supply GetDescription and extend the XML methods,
	/// whose base versions read and write nothing and return true. No LoadXMLData or SaveXMLData in
	/// this file reads or writes EventTime or EventType.
	/// </summary>
	public abstract class EventEntry
	{
		/// <summary>
		/// Starts at DateTime's default value, DateTime.MinValue, until a constructor sets it.
		/// </summary>
		public DateTime EventTime = new DateTime();
		/// <summary>
		/// Only the parameterised constructors of the subclasses overwrite this, so entries made
		/// with a parameterless constructor, and every PhocusAlarmEventEntry, keep DataLogging.
		/// </summary>
		public EventType EventType = EventType.DataLogging;

		public EventEntry() : this(new DateTime())
		{
		}
		public EventEntry(DateTime a_dtEventTime)
		{
			EventTime = a_dtEventTime;
		}
		abstract protected string GetDescription();
		/// <summary>
		/// Recomputed on every read, so a change to the entry's state or flags shows in the next
		/// call.
		/// </summary>
		public string Description
		{
			get 
			{
				return GetDescription(); 
			}
		}

		public override string ToString()
		{
			// Date and time follow the current culture's short date and long time patterns, then "
			// - " and the description.
			return EventTime.ToShortDateString() + " " + EventTime.ToLongTimeString() + " - " + Description;
		}

		public virtual bool LoadXMLData(XmlElement objEventEntryElement)
		{
			return true;
		}
		public virtual bool SaveXMLData(XmlElement objEventEntryElement)
		{
			return true;
		}
	}

	/// <summary>
	/// Adds a channel name to an entry; the parameterless constructor starts with an empty channel
	/// and a zero-tick time, the same value EventEntry's own default uses.
	/// </summary>
	public abstract class ChannelEventEntry : EventEntry
	{
		private string m_Channel = "";
		public ChannelEventEntry() : this("", new DateTime(0))
		{
		}		
		public ChannelEventEntry(string channel, DateTime a_dtEventTime) : base(a_dtEventTime)
		{
			m_Channel = channel;
		}

		public string Channel
		{
			get
			{
				return m_Channel;
			}
			set
			{
				m_Channel = value;
			}
		}
	}

	/// <summary>
	/// Data-logging state change; it stores no channel and its description depends only on
	/// EventState.
	/// </summary>
	public class DataLoggingEventEntry : EventEntry
	{
		public DataLoggingEventState EventState = DataLoggingEventState.BufferFull;

		/// <summary>
		/// Leaves EventType at the base default, which already is DataLogging, and EventState at
		/// BufferFull until a caller or LoadXMLData changes it.
		/// </summary>
		public DataLoggingEventEntry()
		{
		}
		public DataLoggingEventEntry(DateTime a_dtEventTime, DataLoggingEventState a_eState) : base(a_dtEventTime)
		{
			EventType = EventType.DataLogging;
			EventState = a_eState;
		}

		/// <summary>
		/// A state without a case here yields an empty string rather than the member name.
		/// </summary>
		protected override string GetDescription()
		{
			string strResult = "";
			switch(EventState)
			{
				case DataLoggingEventState.BufferFull:
					strResult = EventData.resMan.GetString("srBufferFull");
					break;
				case DataLoggingEventState.BufferOverwrite:
					strResult = EventData.resMan.GetString("srBufferOverwrite");
					break;
				case DataLoggingEventState.AlternateLoggingActivated:
					strResult = EventData.resMan.GetString("srAlternateLoggingActivated");
					break;
				case DataLoggingEventState.AlternateLoggingDeactivated:
					strResult = EventData.resMan.GetString("srAlternateLoggingDeactivated");
					break;
				case DataLoggingEventState.HostPointersInvalid:
					strResult = EventData.resMan.GetString("srHostPointersInvalid");
					break;
			}
			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			// The State attribute must hold a DataLoggingEventState member name, as SaveXMLData
			// writes it; Enum.Parse throws ArgumentException on any other text, and "Error",
			// passed as the third argument, is no member name either if it reaches Enum.Parse.
			EventState = ((DataLoggingEventState)Enum.Parse(typeof(DataLoggingEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error")));

			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("State", EventState.ToString());
			return bResult;
		}
	}

	/// <summary>
	/// Stored by member name in the State attribute, so renaming a member stops saved entries with
	/// that name from loading.
	/// </summary>
	public enum ThresholdEventState
	{
		BelowLowThreshold,
		OK,
		AboveHighThreshold
	}

	/// <summary>
	/// Channel reading compared against a threshold, with an optional alarm flag; the parameterless
	/// constructor leaves EventType at DataLogging, since only the other constructor sets
	/// Threshold.
	/// </summary>
	public class ThresholdEventEntry : ChannelEventEntry
	{
		public ThresholdEventState EventState = ThresholdEventState.BelowLowThreshold;
		public double Value = 0;
		public double ThresholdValue = 0;
		public bool Alarmed = false;

		public ThresholdEventEntry(){}
		public ThresholdEventEntry(DateTime a_dtEventTime, ThresholdEventState a_eState, string a_strChannel, double a_dValue, double a_dThresholdValue, bool a_bAlarmed) : base(a_strChannel, a_dtEventTime)
		{
			this.EventType = EventType.Threshold;
			EventState = a_eState;
			Channel = a_strChannel;
			Value = a_dValue;
			ThresholdValue = a_dThresholdValue;
			Alarmed = a_bAlarmed;
		}
		protected override string GetDescription()
		{
			string strResult = "";
			switch (EventState)
			{
				case ThresholdEventState.BelowLowThreshold:
					strResult = EventData.resMan.GetString("srBelowLowThreshold");
					break;
				case ThresholdEventState.OK:
					strResult = EventData.resMan.GetString("srOK");
					break;
				case ThresholdEventState.AboveHighThreshold:
					strResult = EventData.resMan.GetString("srAboveHighThreshold");
					break;
			}
			// Alarmed entries get the localized alarm word in parentheses after the state text, as
			// in "<state text> (<alarm text>)".
			if (Alarmed)	strResult += string.Format(" ({0})", EventData.resMan.GetString("srAlarm"));

			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			EventState = ((ThresholdEventState)Enum.Parse(typeof(ThresholdEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error")));
			Channel = EventData.GetXMLAttributeValue(objEventEntryElement, "Channel", "Error");
			Value = Convert.ToDouble(EventData.GetXMLAttributeValue(objEventEntryElement, "Value", "Error"));
			ThresholdValue = Convert.ToDouble(EventData.GetXMLAttributeValue(objEventEntryElement, "ThresholdValue", "Error"));
			// Alarmed is written only when true and a missing attribute reads as false, so the
			// flag round-trips; bool.Parse accepts "True" or "False" in any letter case and throws
			// on other text.
			Alarmed = (objEventEntryElement.HasAttribute("Alarmed") ? 
				        bool.Parse(EventData.GetXMLAttributeValue(objEventEntryElement, "Alarmed", "")) : false);

			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("State", EventState.ToString());
			objEventEntryElement.SetAttribute("Channel", Channel);			
			objEventEntryElement.SetAttribute("Value", Value.ToString());
			objEventEntryElement.SetAttribute("ThresholdValue", ThresholdValue.ToString());
			// An unalarmed entry leaves the attribute off entirely rather than writing "False".
			if(Alarmed)
				objEventEntryElement.SetAttribute("Alarmed", Alarmed.ToString());
			return bResult;
		}
	}

	/// <summary>
	/// Channel level change. DataBlockType only affects ChannelDescription and is neither saved nor
	/// loaded, so a freshly constructed entry filled by LoadXMLData has Unknown.
	/// </summary>
	public class ChangeOfStateEventEntry : ChannelEventEntry
	{	
		private EventDataBlockTypes m_Type = EventDataBlockTypes.Unknown;
		public ChangeOfStateEventState EventState = ChangeOfStateEventState.ZeroLowLevel;

		public bool Alarmed = false;

		/// <summary>
		/// Prefixes the channel with a localized name for RainGauge (the srRainfall string, not
		/// srRainGauge), Pump or Overflow; for other types the prefix is empty, so channel "3"
		/// yields " 3" with a leading space.
		/// </summary>
		public string ChannelDescription
		{
			get 
			{
				string strDescription = "";
				switch(m_Type)
				{
					case EventDataBlockTypes.RainGauge: 
						strDescription = EventData.resMan.GetString("srRainfall");
						break;				
					case EventDataBlockTypes.Pump:
						strDescription = EventData.resMan.GetString("srPump");
						break;
					case EventDataBlockTypes.Overflow:			
						strDescription = EventData.resMan.GetString("srOverflow");
						break;
				}
				return string.Format("{0} {1}", strDescription, Channel);
			}
		}
		public EventDataBlockTypes DataBlockType
		{
			get
			{
				return m_Type;
			}
			set
			{
				m_Type = value;
			}
		}
		public ChangeOfStateEventEntry()
		{

		}
		public ChangeOfStateEventEntry(DateTime a_dtEventTime, ChangeOfStateEventState a_eState, string a_strChannel, bool a_bAlarmed) : base(a_strChannel, a_dtEventTime)
		{
			this.EventType = EventType.ChangeOfState;
			EventState = a_eState;
			Channel = a_strChannel;
			Alarmed = a_bAlarmed;
		}
		/// <summary>
		/// Alarmed is not part of this description, unlike in ThresholdEventEntry; a state without
		/// a case gives an empty string.
		/// </summary>
		protected override string GetDescription()
		{
			string strResult = "";
			switch(EventState)
			{
				case ChangeOfStateEventState.ZeroLowLevel:
					strResult = EventData.resMan.GetString("srZeroLowLevel");
					break;
				case ChangeOfStateEventState.OneHighLevel:
					strResult = EventData.resMan.GetString("srOneHighLevel");
					break;
			}
			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			EventState = ((ChangeOfStateEventState)Enum.Parse(typeof(ChangeOfStateEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error")));
			Channel = EventData.GetXMLAttributeValue(objEventEntryElement, "Channel", "Error");
			// As in ThresholdEventEntry, an absent attribute means false, and SaveXMLData writes
			// the attribute only when true.
			Alarmed = (objEventEntryElement.HasAttribute("Alarmed") ? 
				        bool.Parse(EventData.GetXMLAttributeValue(objEventEntryElement, "Alarmed", "")) : false);

			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("State", EventState.ToString());
			objEventEntryElement.SetAttribute("Channel", Channel);	
			if(Alarmed)
				objEventEntryElement.SetAttribute("Alarmed", Alarmed.ToString());
			return bResult;
		}
	}

	/// <summary>
	/// Members are saved by name in the State attribute, so every name here is part of the stored
	/// format and renaming one stops older saved entries from loading.
	/// </summary>
	public enum SystemEventState
	{
		CVRAlarm,
		DialOutFailure,
		DailIn,
		LoggerReprogrammed,
		DataRead,
		DataClear,
		ResetEvent,
		OutputActivated,
		OutputDeactivated,
		HardwareFailure,
		SoftwareFailure,
		BatteryFailure,
		SensorFault,
		TimeChanged,
		AuxBatteryPowerFailMode,
		AuxPowerRestored,
		AlarmDialOut,
		ScheduledDialOut,
		LoggerProgrammed,
		LoggerReadBack,
		LowBattery,
		LowCredit,
		DoorOpen,
		ExtPower,
		CableCut,
		CommissioningModeON,
		SignalStrength,
        NewTime,
		GeneralAlarm
	}
	/// <summary>
	/// System event; GeneralAlarm takes its text from AlarmMsg, and OutputIndex is saved and loaded
	/// only for the two output states.
	/// </summary>
	public class SystemEventEntry : EventEntry
	{
		public SystemEventState EventState = SystemEventState.CVRAlarm;
		/// <summary>
		/// -1 remains only for entries made with the parameterless constructor; the message
		/// constructor passes 0.
		/// </summary>
		public int OutputIndex = -1;
		public string AlarmMsg = "";

		public SystemEventEntry(){}
		/// <summary>
		/// Chains to the output-index constructor with index 0, then stores the message that
		/// GetDescription returns for GeneralAlarm.
		/// </summary>
		public SystemEventEntry(DateTime a_dtEventTime, SystemEventState a_eState, string a_strMessage) : this(a_dtEventTime, a_eState, 0)
		{
			AlarmMsg = a_strMessage;
		}
		public SystemEventEntry(DateTime a_dtEventTime, SystemEventState a_eState, int a_outputindex) : base(a_dtEventTime)
		{
			EventType = EventType.System;
			EventState = a_eState;
			OutputIndex = a_outputindex;
		}
		/// <summary>
		/// Every SystemEventState member has a case; all but GeneralAlarm return a resource string,
		/// and GeneralAlarm returns AlarmMsg as stored, which may be empty.
		/// </summary>
		protected override string GetDescription()
		{
			string strResult = "";
			switch (EventState)
			{
			case SystemEventState.CVRAlarm:
				strResult = EventData.resMan.GetString("srCVRAlarm");
				break;
			case SystemEventState.DialOutFailure:
				strResult = EventData.resMan.GetString("srDialOutFailure");
				break;
			case SystemEventState.DailIn:
				strResult = EventData.resMan.GetString("srDailIn");
				break;
			case SystemEventState.LoggerReprogrammed:
				strResult = EventData.resMan.GetString("srLoggerReprogrammed");
				break;
			case SystemEventState.DataRead:
				strResult = EventData.resMan.GetString("srDataRead");
				break;
			case SystemEventState.DataClear:
				strResult = EventData.resMan.GetString("srDataClear");
				break;
			case SystemEventState.ResetEvent:
				strResult = EventData.resMan.GetString("srResetEvent");
				break;
			case SystemEventState.OutputActivated:
				strResult = EventData.resMan.GetString("srOutputActivated");
				break;
			case SystemEventState.OutputDeactivated:
				strResult = EventData.resMan.GetString("srOutputDeactivated");
				break;
			case SystemEventState.HardwareFailure:
				strResult = EventData.resMan.GetString("srHardwareFailure");
				break;
			case SystemEventState.SoftwareFailure:
				strResult = EventData.resMan.GetString("srSoftwareFailure");
				break;
			case SystemEventState.BatteryFailure:
				strResult = EventData.resMan.GetString("srBatteryFailure");				
				break;
			case SystemEventState.SensorFault:
				strResult = EventData.resMan.GetString("srSensorFault");				
				break;
			case SystemEventState.TimeChanged:
				strResult = EventData.resMan.GetString("srTimeChanged");
				break;
			case SystemEventState.NewTime:
				strResult = EventData.resMan.GetString("srNewTime");
				break;
			case SystemEventState.AuxBatteryPowerFailMode:
				strResult = EventData.resMan.GetString("srAuxBatteryPowerFailMode");
				break;		
			case SystemEventState.AuxPowerRestored:
				strResult = EventData.resMan.GetString("srAuxPowerRestored");
				break;
            case SystemEventState.AlarmDialOut:
				strResult = EventData.resMan.GetString("srAlarmDialOut");
				break;
            case SystemEventState.ScheduledDialOut:
				strResult = EventData.resMan.GetString("srScheduledDialOut");
				break;
            case SystemEventState.LoggerProgrammed:
				strResult = EventData.resMan.GetString("srLoggerProgrammed");
				break;
            case SystemEventState.LoggerReadBack:
				strResult = EventData.resMan.GetString("srLoggerReadBack");
				break;
			case SystemEventState.LowBattery:
				strResult = EventData.resMan.GetString("srLowBattery");
				break;
			case SystemEventState.LowCredit:
				strResult = EventData.resMan.GetString("srLowCredit");
				break;
			case SystemEventState.DoorOpen:
				strResult = EventData.resMan.GetString("srDoorOpen");
				break;
			case SystemEventState.ExtPower:
				strResult = EventData.resMan.GetString("srExtPower");
				break;
			case SystemEventState.CableCut:
				strResult = EventData.resMan.GetString("srCableCut");
				break;
			case SystemEventState.CommissioningModeON:
				strResult = EventData.resMan.GetString("srCommissioningModeON");
				break;
			case SystemEventState.SignalStrength:
				strResult = EventData.resMan.GetString("srSignalStrength");
				break;
			case SystemEventState.GeneralAlarm:
				strResult = AlarmMsg;
				break;
			}
			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			EventState = ((SystemEventState)Enum.Parse(typeof(SystemEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error")));
			// Read only for OutputActivated and OutputDeactivated, matching SaveXMLData; for those
			// states the Output attribute must hold an integer or int.Parse throws.
			if(EventState == SystemEventState.OutputActivated || EventState == SystemEventState.OutputDeactivated)
				OutputIndex = int.Parse(EventData.GetXMLAttributeValue(objEventEntryElement, "Output", "Error"));
			// GetAttributeNode returns null when AlarmMsg is absent, so such entries keep the
			// current AlarmMsg, which is empty for a new entry.
			XmlAttribute attr = objEventEntryElement.GetAttributeNode("AlarmMsg");
			if(attr != null)	AlarmMsg = attr.Value;
			
			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("State", EventState.ToString());
			if(EventState == SystemEventState.OutputActivated || EventState == SystemEventState.OutputDeactivated)
				objEventEntryElement.SetAttribute("Output", OutputIndex.ToString());
			// Written for every state, even when empty, unlike the Output attribute.
			objEventEntryElement.SetAttribute("AlarmMsg", AlarmMsg);
			return bResult;
		}
	}

	#region Additional Phocus entities
	public enum PHOCUS_ALARM_TYPE
	{
		NEW_NL,
		OLD_NL,
		INSTANT,
		NEW_BURST,
		OLD_BURST,
		HIGH_SIGNAL,
		TEST,
		INSTALL,
		LEAK,
		UNKNOWN
	}
	
	/// <summary>
	/// Six counters for one of the three epochs an alarm carries; Int16 limits each to
	/// -32768..32767.
	/// </summary>
	public class PhocusAlarmEpoch
	{
		public Int16 PeakNoiseValue = 0;
		public Int16 CountsInFirst3Bins = 0;
		public Int16 CountsInFirst4Bins = 0;
		public Int16 CountsBetweenCNVandPeak = 0;
		public Int16 MaxdBLevel = 0;
		public Int16 CNV = 0;
	}
	public class PhocusAlarmEventEntry : EventEntry
	{
		public string LoggerNumber = "";
		public string AlarmType = "";
		public short LeakageConfidenceFactor = 0;
		public short CriticalNoiseValue = 0;
		public string LocationInformation = "";
		public string BatteryVoltage = "";
		public short SignalStrength = 0;
		public string Comment = "";
		/// <summary>
		/// Three slots that start out null; the parameterised constructor or LoadXMLData fills
		/// them, and SaveXMLData reads all three, so every slot must be non-null before saving.
		/// </summary>
		public PhocusAlarmEpoch[] Epochs = new PhocusAlarmEpoch[3];

		public PhocusAlarmEventEntry(){}		
		/// <summary>
		/// Each Int16[] argument is read at indexes 0, 1 and 2, so each needs at least three
		/// elements or an IndexOutOfRangeException is thrown; element k of every array goes to
		/// Epochs[k]. EventType is not set here and stays DataLogging.
		/// </summary>
		public PhocusAlarmEventEntry(DateTime dtEventTime, string strLoggerNumber, string strAlarmType, Int16 shtLeakageConfidenceFactor, Int16 shtCriticalNoiseValue, string strLocationInformation, string strBatteryVoltage, short sSignalStrength, Int16[] PeakNoiseValue, Int16[] CountsInFirst3Bins, Int16[] CountsInFirst4Bins, Int16[] CountsBetweenCritandPeak, Int16[] MaxdBLevel, Int16[] CNV) : base(dtEventTime)
		{
			LoggerNumber = strLoggerNumber;
			AlarmType = strAlarmType;
			LeakageConfidenceFactor = shtLeakageConfidenceFactor;
			CriticalNoiseValue = shtCriticalNoiseValue;
			LocationInformation = strLocationInformation;
			BatteryVoltage = strBatteryVoltage;			
			SignalStrength = sSignalStrength;
			
			Epochs[0] = new PhocusAlarmEpoch();
			Epochs[0].CNV = CNV[0];
			Epochs[0].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[0];
			Epochs[0].CountsInFirst3Bins = CountsInFirst3Bins[0];
			Epochs[0].CountsInFirst4Bins = CountsInFirst4Bins[0];
			Epochs[0].MaxdBLevel = MaxdBLevel[0];
			Epochs[0].PeakNoiseValue = PeakNoiseValue[0];

			Epochs[1] = new PhocusAlarmEpoch();
			Epochs[1].CNV = CNV[1];
			Epochs[1].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[1];
			Epochs[1].CountsInFirst3Bins = CountsInFirst3Bins[1];
			Epochs[1].CountsInFirst4Bins = CountsInFirst4Bins[1];
			Epochs[1].MaxdBLevel = MaxdBLevel[1];
			Epochs[1].PeakNoiseValue = PeakNoiseValue[1];

			Epochs[2] = new PhocusAlarmEpoch();
			Epochs[2].CNV = CNV[2];
			Epochs[2].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[2];
			Epochs[2].CountsInFirst3Bins = CountsInFirst3Bins[2];
			Epochs[2].CountsInFirst4Bins = CountsInFirst4Bins[2];
			Epochs[2].MaxdBLevel = MaxdBLevel[2];
			Epochs[2].PeakNoiseValue = PeakNoiseValue[2];
		}
		protected override string GetDescription()
		{
			// Uses literal English labels and raw field values rather than resource strings, and
			// leaves out Comment and the epochs. Example: logger "12", type "LEAK", LCF 80, CNV 30
			// gives "Logger: 12: LEAK. LCF=80, CNV=30, Battery Voltage=..." and so on.
			string strResult = String.Format("Logger: {0}: {1}. LCF={2}, CNV={3}, Battery Voltage={4}, Location={5}, Signal Strength={6}", LoggerNumber, AlarmType, LeakageConfidenceFactor, CriticalNoiseValue, BatteryVoltage, LocationInformation, SignalStrength);
			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			LoggerNumber = EventData.GetXMLAttributeValue(objEventEntryElement, "LoggerNumber", "Error");
			AlarmType = EventData.GetXMLAttributeValue(objEventEntryElement, "AlarmType", "Error");
			LeakageConfidenceFactor = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "LeakageConfidenceFactor", "Error"));
			CriticalNoiseValue = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "CriticalNoiseValue", "Error"));
			LocationInformation = EventData.GetXMLAttributeValue(objEventEntryElement, "LocationInformation", "Error");
			BatteryVoltage = EventData.GetXMLAttributeValue(objEventEntryElement, "BatteryVoltage", "Error");
			Comment = EventData.GetXMLAttributeValue(objEventEntryElement, "Comment", "");
			// Optional on load: without the attribute the field keeps its current value, although
			// SaveXMLData always writes it.
			if(objEventEntryElement.HasAttribute("SignalStrength"))
				SignalStrength = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "SignalStrength", "Error"));

			// GetElementsByTagName searches all descendants, and indexing an empty result gives
			// null, so a missing Epoch1 leaves Epochs[0] unchanged (null for a new entry). Inside
			// a present element, GetAttribute returns an empty string for a missing attribute, and
			// Convert.ToInt16 throws FormatException on it.
			XmlElement epochElement = objEventEntryElement.GetElementsByTagName("Epoch1")[0] as XmlElement;

			if (epochElement != null)
			{	
				Epochs[0] = new PhocusAlarmEpoch();
				Epochs[0].CNV = Convert.ToInt16(epochElement.GetAttribute("CNV"));
				// The attribute name differs from the field name; SaveXMLData writes the same
				// "CountsBetweenCritAndNoise" name, so the two must change together.
				Epochs[0].CountsBetweenCNVandPeak = Convert.ToInt16(epochElement.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[0].CountsInFirst3Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst3Bins"));
				Epochs[0].CountsInFirst4Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst4Bins"));
				Epochs[0].MaxdBLevel = Convert.ToInt16(epochElement.GetAttribute("MaxdBLevel"));
				Epochs[0].PeakNoiseValue = Convert.ToInt16(epochElement.GetAttribute("PeakNoiseValue"));
			}

			epochElement = objEventEntryElement.GetElementsByTagName("Epoch2")[0] as XmlElement;

			if (epochElement != null)
			{	
				Epochs[1] = new PhocusAlarmEpoch();
				Epochs[1].CNV = Convert.ToInt16(epochElement.GetAttribute("CNV"));
				Epochs[1].CountsBetweenCNVandPeak = Convert.ToInt16(epochElement.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[1].CountsInFirst3Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst3Bins"));
				Epochs[1].CountsInFirst4Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst4Bins"));
				Epochs[1].MaxdBLevel = Convert.ToInt16(epochElement.GetAttribute("MaxdBLevel"));
				Epochs[1].PeakNoiseValue = Convert.ToInt16(epochElement.GetAttribute("PeakNoiseValue"));
			}

			epochElement = objEventEntryElement.GetElementsByTagName("Epoch3")[0] as XmlElement;

			if (epochElement != null)
			{	
				Epochs[2] = new PhocusAlarmEpoch();
				Epochs[2].CNV = Convert.ToInt16(epochElement.GetAttribute("CNV"));
				Epochs[2].CountsBetweenCNVandPeak = Convert.ToInt16(epochElement.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[2].CountsInFirst3Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst3Bins"));
				Epochs[2].CountsInFirst4Bins = Convert.ToInt16(epochElement.GetAttribute("CountsInFirst4Bins"));
				Epochs[2].MaxdBLevel = Convert.ToInt16(epochElement.GetAttribute("MaxdBLevel"));
				Epochs[2].PeakNoiseValue = Convert.ToInt16(epochElement.GetAttribute("PeakNoiseValue"));
			}

			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			// The element must belong to a document, because the epoch children are created
			// through OwnerDocument.
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("LoggerNumber", LoggerNumber);
			objEventEntryElement.SetAttribute("AlarmType", AlarmType);
			objEventEntryElement.SetAttribute("LeakageConfidenceFactor", LeakageConfidenceFactor.ToString());
			objEventEntryElement.SetAttribute("CriticalNoiseValue", CriticalNoiseValue.ToString());
			objEventEntryElement.SetAttribute("LocationInformation", LocationInformation);
			objEventEntryElement.SetAttribute("BatteryVoltage", BatteryVoltage);
			objEventEntryElement.SetAttribute("SignalStrength", SignalStrength.ToString());
			objEventEntryElement.SetAttribute("Comment", Comment);

			// Each call appends three new Epoch children; LoadXMLData reads only the first element
			// of each name.
			XmlElement epochElement = objEventEntryElement.OwnerDocument.CreateElement("Epoch1");
			epochElement.SetAttribute("PeakNoiseValue", Epochs[0].PeakNoiseValue.ToString());
			epochElement.SetAttribute("CountsInFirst3Bins", Epochs[0].CountsInFirst3Bins.ToString());
			epochElement.SetAttribute("CountsInFirst4Bins", Epochs[0].CountsInFirst4Bins.ToString());
			epochElement.SetAttribute("CountsBetweenCritAndNoise", Epochs[0].CountsBetweenCNVandPeak.ToString());
			epochElement.SetAttribute("MaxdBLevel", Epochs[0].MaxdBLevel.ToString());
			epochElement.SetAttribute("CNV", Epochs[0].CNV.ToString());

			objEventEntryElement.AppendChild(epochElement);

			epochElement = objEventEntryElement.OwnerDocument.CreateElement("Epoch2");
			epochElement.SetAttribute("PeakNoiseValue", Epochs[1].PeakNoiseValue.ToString());
			epochElement.SetAttribute("CountsInFirst3Bins", Epochs[1].CountsInFirst3Bins.ToString());
			epochElement.SetAttribute("CountsInFirst4Bins", Epochs[1].CountsInFirst4Bins.ToString());
			epochElement.SetAttribute("CountsBetweenCritAndNoise", Epochs[1].CountsBetweenCNVandPeak.ToString());
			epochElement.SetAttribute("MaxdBLevel", Epochs[1].MaxdBLevel.ToString());
			epochElement.SetAttribute("CNV", Epochs[1].CNV.ToString());

			objEventEntryElement.AppendChild(epochElement);

			epochElement = objEventEntryElement.OwnerDocument.CreateElement("Epoch3");
			epochElement.SetAttribute("PeakNoiseValue", Epochs[2].PeakNoiseValue.ToString());
			epochElement.SetAttribute("CountsInFirst3Bins", Epochs[2].CountsInFirst3Bins.ToString());
			epochElement.SetAttribute("CountsInFirst4Bins", Epochs[2].CountsInFirst4Bins.ToString());
			epochElement.SetAttribute("CountsBetweenCritAndNoise", Epochs[2].CountsBetweenCNVandPeak.ToString());
			epochElement.SetAttribute("MaxdBLevel", Epochs[2].MaxdBLevel.ToString());
			epochElement.SetAttribute("CNV", Epochs[2].CNV.ToString());

			objEventEntryElement.AppendChild(epochElement);

			return bResult;
		}
	}
	/// <summary>
	/// Noise measurement with a one-character alarm flag; its description is only the localized
	/// noise label, without the values.
	/// </summary>
	public class NoiseEventEntry : EventEntry
	{
		public short LeakageConfidenceFactor = 0;
		public short CriticalNoiseValue = 0;
		/// <summary>
		/// Convert.ToChar on the one-character string gives the character '-'.
		/// </summary>
		public char Alarm = Convert.ToChar("-");

		public NoiseEventEntry(){}
		public NoiseEventEntry(DateTime a_dtEventTime, short a_shtLeakageConfidenceFactor, short a_shtCriticalNoiseValue, char a_charAlarm) : base(a_dtEventTime)
		{
			// Only this constructor sets Noise; the parameterless one leaves EventType at
			// DataLogging.
			this.EventType = EventType.Noise;
			LeakageConfidenceFactor = a_shtLeakageConfidenceFactor;
			CriticalNoiseValue = a_shtCriticalNoiseValue;
			Alarm = a_charAlarm;
		}

		protected override string GetDescription()
		{
			string strResult = EventData.resMan.GetString("srNoise");
			return strResult;
		}
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{	
			bool bResult = base.LoadXMLData(objEventEntryElement);
			LeakageConfidenceFactor = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "LeakageConfidenceFactor", "Error"));
			CriticalNoiseValue = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "CriticalNoiseValue", "Error"));
			// Convert.ToChar(string) needs exactly one character, so an empty or longer Alarm
			// attribute throws FormatException; SaveXMLData writes the char with ToString, which
			// always gives one character.
			Alarm = Convert.ToChar(EventData.GetXMLAttributeValue(objEventEntryElement, "Alarm", "Error"));

			return bResult;
		}
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bResult = base.SaveXMLData(objEventEntryElement);
			objEventEntryElement.SetAttribute("LeakageConfidenceFactor", LeakageConfidenceFactor.ToString());
			objEventEntryElement.SetAttribute("CriticalNoiseValue", CriticalNoiseValue.ToString());
			objEventEntryElement.SetAttribute("Alarm", Alarm.ToString());
			return bResult;
		}
	}

	/// <summary>
	/// Summary description for EventDataException.
	/// </summary>
	public class EventDataException: ApplicationException 
	{
		public EventDataException(string strMessage) :
		base(strMessage){}
		public EventDataException(string strMessage, Exception innerException) :
		base(strMessage, innerException){}
	}
	#endregion Additional Phocus entities
}
