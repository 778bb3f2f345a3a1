using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Class used to hold all the event objects.
    /// </summary>
    public class EventConfig : PropertyChangeTracker
    {

        private static LanguageConversion lc = new LanguageConversion();
        /// <summary>
        /// The old naming convention for the HighThreshold
        /// </summary>
        public double Threshold
        {
            // Threshold and HighThreshold share one value, so tracking sees both change together.
            get { return HighThreshold; }
            set { HighThreshold = value; }
        }

        /// <summary>
        /// The LoggingFunctionconfig associated with this event
        /// </summary>
        public readonly LoggingFunctionConfig LoggingFunctionConfig = null;

       

        /// <summary>
        /// Xml document Associated with this Object
        /// </summary>
        public XmlDocument XMLDocument
        {
            get{ return LoggingFunctionConfig.XMLDocument; }
        }

        /// <summary>
        /// EventSetup Type
        /// </summary>
        public EventSetupType EventType = EventSetupType.NotSet;

        /// <summary>
        /// Threshold
        /// </summary>
        public double HighThreshold = 0.0;

        public double LowThreshold = 0.0f;

	    public double Deadband = 0.0f;

        public bool Alarm = false;


        #region Constructor(s)
        /// <summary>
        /// This constructor leaves LoggingFunctionConfig null, which LoadXMLData and XMLDocument do
        /// not allow; GetXMLData checks for it.
        /// </summary>
        public EventConfig()
            : this (EventSetupType.NotSet, 0.0, 0.0, 0.0, false )
        {}

        public EventConfig(EventSetupType eEventType, double dHighThreshold, 
                               double dLowThreshold, double dDeadband, bool bAlarm)
        {
                EventType = eEventType;
                HighThreshold = dHighThreshold; 
                LowThreshold = dLowThreshold;
                Deadband = dDeadband; 
                Alarm = bAlarm;
        }

        public EventConfig(LoggingFunctionConfig objLoggingFunctionConfig)
            : this (objLoggingFunctionConfig, EventSetupType.NotSet, 0.0, 0.0, 0.0, false )
        {}

        public EventConfig(LoggingFunctionConfig objLoggingFunctionConfig, EventSetupType eEventType, double dHighThreshold, 
                               double dLowThreshold, double dDeadband, bool bAlarm)
	    {
                LoggingFunctionConfig = objLoggingFunctionConfig;
                EventType = eEventType;
                HighThreshold = dHighThreshold; 
                LowThreshold = dLowThreshold;
                Deadband = dDeadband; 
                Alarm = bAlarm;
	    }

        #endregion
        /// <summary>
        /// Gets the event Info from the given message
        /// </summary>
        /// <param name="strMessage">Given XML Message</param>
        /// <param name="arData">Information parsed</param>
        /// <returns>true if the given message contains event info</returns>
        public virtual bool GetCustomEventInfo(string strMessage, ref ArrayList arData)
        {
            return false;
        }

        #region Loading/Saving XML Data Methods
        /// <summary>
        /// Loads this Event XML info from objEventConfigElement 
        /// </summary>
        /// <param name="objEventConfigNode">The LoggingFunction config xml node</param>
        protected virtual bool LoadEventXML(XmlElement objEventConfigNode)
        {
            return true;
        }
        public static double ParseDouble(string strValue)
        {
            double dValue = 0;
            // Parsing uses the LanguageConversion number format, not the current culture. Text
            // that fails to parse and is neither "Infinity" nor "NaN" (any case) gives 0 with no
            // error.
            if (!double.TryParse(strValue, System.Globalization.NumberStyles.Any, lc.NumberFormat, out dValue))
            {
                if (strValue.ToUpper() == "INFINITY")
                    dValue = double.PositiveInfinity;
                else if (strValue.ToUpper() == "NAN")
                    dValue = double.NaN;
            }
            return dValue;
        }
       
        /// <summary>
        /// Loads this EventConfig XML info from objEventConfigElement 
        /// </summary>
        /// <param name="objEventXmlElement">The xml config node</param>
        public bool LoadXMLData(XmlElement objEventXmlElement)
        {
            bool bLoad = true;
            // Before config version 1.03 nothing is read and the defaults stay.
            if (LoggingFunctionConfig.ChannelConfig.LoggerConfig.ConfigVersion >= 1.03)
            {
                try
                {
                    // Type is required; a missing or unknown name throws and is rethrown as
                    // LoggedDataException with site, channel and event type.
                    EventType = (EventSetupType)Enum.Parse(typeof(EventSetupType), LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Type", LoggerConfig.commonDataResourceManager.GetString("srNoTypeFoundForEvent")));

                    // these are not required, so only parse them if present
                    if (objEventXmlElement.HasAttribute("HighThreshold"))
                        HighThreshold = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "HighThreshold", ""));
                    if (objEventXmlElement.HasAttribute("LowThreshold"))
                        LowThreshold = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "LowThreshold", ""));
                    if (objEventXmlElement.HasAttribute("Deadband"))
                        Deadband = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Deadband", ""));
                    if (objEventXmlElement.HasAttribute("Alarm"))
                        Alarm = Boolean.Parse(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Alarm", ""));
                }
                catch (Exception ex)
                {
                    throw new LoggedDataException(string.Format("{0} - {1}\n{2} {3}", LoggingFunctionConfig.ChannelConfig.LoggerConfig.SiteName, LoggingFunctionConfig.ChannelConfig.Description, EventType, LoggerConfig.commonDataResourceManager.GetString("srSetupXMLEventError")), ex);
                }

                // Load any custom config info the event has stored
                if (this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
                {
                    XmlNodeList objEventCustomNodes = objEventXmlElement.GetElementsByTagName(this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName());
                    if (objEventCustomNodes.Count > 0)
                        bLoad = bLoad && LoadEventXML(objEventCustomNodes[0] as XmlElement);
                }
            }

            return bLoad;
        }


        /// <summary>
        /// Saves this Event XML info to objEventConfigElement
        /// </summary>
        /// <param name="objEventConfigElement">Config XML node</param>
        protected virtual bool SaveEventXML(XmlElement objEventConfigElement)
        {
            return true;
        }

        /// <summary>
        /// Saves this EventConfig XML info to objEventXmlElement 
        /// </summary>
        /// <param name="objEventXmlElement">The xml config node</param>
        public bool GetXMLData(XmlElement objEventXmlElement)
        {
            bool bSave = true;
            objEventXmlElement.SetAttribute("Type", EventType.ToString());

            // Deadband and Alarm are written only for threshold events, so other types lose these
            // values on a reload.
            bool bDeadband = ((EventType == EventSetupType.GreaterThanThreshold) || (EventType == EventSetupType.LowerThanThreshold) || (EventType == EventSetupType.OutsideThresholds));

            if ((EventType == EventSetupType.GreaterThanThreshold) || (EventType == EventSetupType.OutsideThresholds))
                objEventXmlElement.SetAttribute("HighThreshold", HighThreshold.ToString("F2", lc.NumberFormat));
            if ((EventType == EventSetupType.LowerThanThreshold) || (EventType == EventSetupType.OutsideThresholds))
                objEventXmlElement.SetAttribute("LowThreshold", LowThreshold.ToString("F2", lc.NumberFormat));
            
            if (bDeadband)
            {
                objEventXmlElement.SetAttribute("Deadband", Deadband.ToString("F2", lc.NumberFormat));
            }
            
            // set alarm value as boolean
            if (bDeadband)
            {
                objEventXmlElement.SetAttribute("Alarm", Alarm.ToString());
            }

            // Without an owning logging function, no custom section is written.
            if(LoggingFunctionConfig != null)
            {
                // Save any custom info the event could have
                if (LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
                {
                    // Just remove it completely (ie: nuke from orbit - it's the only way to be sure!)
                    XmlNodeList arOldCustomConfig = objEventXmlElement.GetElementsByTagName(LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName());
                    if (arOldCustomConfig.Count > 0) objEventXmlElement.RemoveChild(arOldCustomConfig[0]);

                    XmlElement objCustomEl = objEventXmlElement.AppendChild(XMLDocument.CreateElement(LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName())) as XmlElement;
                    SaveEventXML(objCustomEl);
                    if (!objCustomEl.HasAttributes && objCustomEl.IsEmpty)
                    {
                        objEventXmlElement.RemoveChild(objCustomEl); // Get rid of the element since it's empty
                    }
                }
            }

            return bSave;
        }
        #endregion

    }
}
