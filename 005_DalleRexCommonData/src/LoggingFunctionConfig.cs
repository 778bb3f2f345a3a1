using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Base Data Storage class for the LoggingFunction configuration
    /// Contains all of the NON DEVICE SPECIFIC default configuration settings
    /// for a LoggingFunction.
    /// </summary>
    public class LoggingFunctionConfig : PropertyChangeTracker
    {
        #region private
        /// <summary>
        /// The Events xml section
        /// </summary>
        private const string XML_EVENTS_SECTION = "Events";

        /// <summary>
        /// Indicates an individual event setup
        /// </summary>
        private const string XML_EVENT_SECTION = "Event";
        #endregion
        /// <summary>
        /// The associated Channelconfig Obejct
        /// </summary>
        public readonly ChannelConfig ChannelConfig = null;

        /// <summary>
        /// The type of readings
        /// </summary>
        public ReadingsType ReadingsType = (ReadingsType)ReadingsTypeEnum.Unknown;

        /// <summary>
        /// data measurement units used for conversion of values between SI and commonly used units
        /// </summary>
        public DataUnitsType DataUnits = (DataUnitsType)DataUnitsEnum.Unknown;


        /// <summary>
        /// measurement interval expressed as a timespan
        /// </summary>
        public TimeSpan DataInterval = new TimeSpan();

        /// <summary>
        /// indicates whether this logger supports measurement intervals that are zero
        /// apparently used on the L140 and L145 to designate "as fast as possible",
        /// or "variable interval", which is not supported in these loggers
        /// setting this true allows GetDataInterval to return zero milliseconds if all intervals are zero
        /// </summary>
        public bool AllowZeroInterval = true;

        /// <summary>
        /// The List Of Events while logging
        /// </summary>
        public EventConfigList Events = new EventConfigList();

        /// <summary>
        /// Xml document Associated with this Object
        /// </summary>
        public XmlDocument XMLDocument
        {
            // Throws if ChannelConfig is null.
            get{ return ChannelConfig.XMLDocument; }
        }

        /// <summary>
        /// Constructor For LoggingFunctionConfig
        /// </summary>
        /// <param name="objChannelConfig">Associated Channelconfig</param>
        public LoggingFunctionConfig(ChannelConfig objChannelConfig)
        {
            ChannelConfig = objChannelConfig;
        }

        /// <summary>
        /// Gets the loggingfunction Info from the given message
        /// </summary>
        /// <param name="strMessage">Given XML Message</param>
        /// <param name="arData">Information parsed</param>
        /// <returns>true if the given message contains loggingfunction info</returns>
        public virtual bool GetCustomLoggingFunctionInfo(string strMessage, ref ArrayList arData)
        {
            return false;
        }

        /// <summary>
        /// Returns the type of eventConfig this LoggingFunction object should be using
        /// </summary>
        public virtual Type GetEventConfigType()
        {
            return typeof(EventConfig);
        }

        #region Loading/Saving XML Data Methods
        /// <summary>
        /// Loads this LoggingFunction XML info from objLoggingFunctionConfigElement 
        /// </summary>
        /// <param name="objLoggingFunctionConfigNode">The LoggingFunction config xml node</param>
        protected virtual bool LoadLoggingFunctionXML(XmlElement objLoggingFunctionConfigNode)
        {
            return true;
        }

        /// <summary>
        /// Loads this LoggingFunctionConfig XML info from objLoggingFunctionConfigElement 
        /// </summary>
        /// <param name="objLoggingFunctionXmlElement">The xml config node</param>
        public bool LoadXMLData(XmlElement objLoggingFunctionXmlElement)
        {
            bool bLoad = true;
            // get readings type attribute value
            ReadingsType = (ReadingsType)DalleRex.CommonData.ReadingsType.Parse(LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "Type", LoggerConfig.commonDataResourceManager.GetString("srNoTypeFoundForLoggerConfig")));

            try
            {
            // get measurement units and store as DataUnits
                DataUnits = (DataUnitsType)DalleRex.CommonData.DataUnitsType.Parse(LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "MeasUnits", LoggerConfig.commonDataResourceManager.GetString("srNoUnitsFoundForLoggerConfig")),true);
            }
            catch
            {
                // Unreadable units fall back to Unknown instead of failing the load.
                DataUnits = new DataUnitsType(DataUnitsEnum.Unknown);
            }

            // get Interval attribute value
            string strSampleRateInterval = LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "Interval", LoggerConfig.commonDataResourceManager.GetString("srNoIntervalFoundForLoggerConfig"));
            try
            {
                // Interval is stored in seconds, fractions allowed: "0.5" gives 500 ms.
                double dIntervalSeconds;
                if (!double.TryParse(strSampleRateInterval, NumberStyles.Float, CultureInfo.InvariantCulture, out dIntervalSeconds))
                    dIntervalSeconds = Convert.ToDouble(strSampleRateInterval);
                DataInterval = TimeSpan.FromSeconds(dIntervalSeconds);
            }
            catch (Exception ex)
            {
                throw new LoggedDataException(
                    string.Format(
                        "{0} {1}", ChannelConfig.LoggerConfig.SiteName, LoggerConfig.commonDataResourceManager.GetString("srDataIntervalInvalid")
                    ), ex);
            }
            // The test is done in microseconds, so any interval below half a microsecond counts as
            // zero.
            if ((Convert.ToInt64(DataInterval.TotalMilliseconds * 1000) == 0) && (!AllowZeroInterval))
                throw new LoggedDataException(string.Format("{0} {1}", ChannelConfig.LoggerConfig.SiteName, LoggerConfig.commonDataResourceManager.GetString("srDataIntervalMustBeGreater")));
           //#end of interval-gathering portion

            // Read in all of the events for the LoggingFunction
            if (ChannelConfig.LoggerConfig.ConfigVersion >= 1.03)
            {
                // Searches all descendants, so Event elements inside the Events wrapper are found.
                XmlNodeList objEventNodes = objLoggingFunctionXmlElement.GetElementsByTagName(XML_EVENT_SECTION);
                // go through the list of events,if the config is previous to the Smart Trigger then just rely on the fact
                // the xml document does not have a 'Type' attribute, indicating it's an older config
                foreach (XmlElement eEvent in objEventNodes)
                {
                    if ((ChannelConfig.LoggerConfig.ConfigVersion > 1.03) || ((ChannelConfig.LoggerConfig.ConfigVersion == 1.03) && (eEvent.HasAttribute("Type"))))
                    {
                        // The created type must have a constructor taking a LoggingFunctionConfig.
                        EventConfig objEvenConfig = Activator.CreateInstance(GetEventConfigType(), new object[] { this }) as EventConfig;
                        if (objEvenConfig.LoadXMLData(eEvent))
                            Events.Add(objEvenConfig);
                    }
                }
            }

            // Load any custom config info the LoggingFunction has stored
            if (ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
            {
                XmlNodeList objLoggingFuncCustomNodes = objLoggingFunctionXmlElement.GetElementsByTagName(ChannelConfig.LoggerConfig.GetCustomSectionName());
                if (objLoggingFuncCustomNodes.Count > 0)
                    bLoad = bLoad && LoadLoggingFunctionXML(objLoggingFuncCustomNodes[0] as XmlElement);
            }

            return bLoad;
        }


        /// <summary>
        /// Saves this LoggingFunctionConfig XML info to objLoggingFunctionConfigElement
        /// </summary>
        /// <param name="objLoggingFunctionConfigElement">Config XML node</param>
        protected virtual bool SaveLoggingFunctionXML(XmlElement objLoggingFunctionConfigElement)
        {
            return true;
        }

        /// <summary>
        /// Saves this LoggingFunctionConfig XML info to objLoggingFunctionConfigElement 
        /// </summary>
        /// <param name="objLoggingFunctionXmlElement">The xml config node</param>
        public bool GetXMLData(XmlElement objLoggingFunctionXmlElement)
        {
            bool bSave = true;
            // set measurement units attribute value
            objLoggingFunctionXmlElement.SetAttribute("Type", ReadingsType.ToString(true));
            objLoggingFunctionXmlElement.SetAttribute("MeasUnits", DataUnits.ToString(true));
            
            // set interval attribute value
            objLoggingFunctionXmlElement.SetAttribute("Interval", DataInterval.TotalSeconds.ToString());

            if (ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
            {
                // Just remove it completely (ie: nuke from orbit - it's the only way to be sure!)
                XmlNodeList arOldCustomConfig = objLoggingFunctionXmlElement.GetElementsByTagName(ChannelConfig.LoggerConfig.GetCustomSectionName());
                // Removes only the first old custom section found at any depth, which may belong
                // to a nested event rather than this element.
                if (arOldCustomConfig.Count > 0) objLoggingFunctionXmlElement.RemoveChild(arOldCustomConfig[0]);

                XmlElement objCustomEl = objLoggingFunctionXmlElement.AppendChild(XMLDocument.CreateElement(ChannelConfig.LoggerConfig.GetCustomSectionName())) as XmlElement;
                // The result of the custom save is not passed back; GetXMLData returns true here
                // regardless.
                SaveLoggingFunctionXML(objCustomEl);
                if (!objCustomEl.HasAttributes && objCustomEl.IsEmpty)
                {
                    objLoggingFunctionXmlElement.RemoveChild(objCustomEl); // Get rid of the element since it's empty
                }
            }

            // Elements read from a file carry the document's namespace, so old Events wrappers
            // are matched by name.
            for (int i = objLoggingFunctionXmlElement.ChildNodes.Count - 1; i >= 0; i--)
                if (objLoggingFunctionXmlElement.ChildNodes[i].Name == XML_EVENTS_SECTION)
                    objLoggingFunctionXmlElement.RemoveChild(objLoggingFunctionXmlElement.ChildNodes[i]);

            if (Events.Count > 0)
            {
                // Any previous Events wrapper has been removed above, so only one Events section
                // is present after each save.
                XmlElement objEventsElement = XMLDocument.CreateElement(XML_EVENTS_SECTION);
                foreach (EventConfig objEventConfig in Events)
                {
                    XmlElement objEventElement = XMLDocument.CreateElement(XML_EVENT_SECTION);
                    if (objEventConfig.GetXMLData(objEventElement))
                        objEventsElement.AppendChild(objEventElement);
                }
                objLoggingFunctionXmlElement.AppendChild(objEventsElement);
            }

            return bSave;
        }
        #endregion
    }
}
