using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Base Data Storage class for the channel configuration
    /// Contains all of the NON DEVICE SPECIFIC default configuration settings
    /// for an channel.
    /// </summary>
    public class ChannelConfig : PropertyChangeTracker
    {
        #region private
        private const string XML_LOGGING_FUNCTIONS_SECTION = "LoggingFunctions";
        private const string XML_LOGGING_FUNCTION_SECTION = "LoggingFunction";
        private string m_strDescription = "";

        /// <summary>
        /// The LoggingFunction
        /// </summary>
        LoggingFunctionEnum m_enLoggingFunctionEnum = LoggingFunctionEnum.None;

        /// <summary>
        /// The current is a Description
        /// </summary>
        string m_strLoggingFunctionDescription = "";

        /// <summary>
        /// Resources used for the logging function descriptions
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());
        #endregion
        /// <summary>
        /// The Logger config Object Associated with this channel
        /// </summary>
        public LoggerConfig LoggerConfig = null;

        /// <summary>
        /// user-friendly descriptive name for this sensor, specific to actual measurement type
        /// </summary>
        public string Description
        {
            get 
            {
                // The "srDigital" and "srAnalogue" prefixes are replaced by the logging function
                // name when read, so the stored text keeps the generic prefix while callers see
                // the measured quantity. Only the first matching prefix is tried; digital wins if
                // both would match.
                if (m_strDescription.StartsWith(LoggerConfig.commonDataResourceManager.GetString("srDigital")))
                {
                    return m_strDescription.Replace(LoggerConfig.commonDataResourceManager.GetString("srDigital"), LoggingFunction.ToString());
                }

                if (m_strDescription.StartsWith(LoggerConfig.commonDataResourceManager.GetString("srAnalogue")))
                {
                    return m_strDescription.Replace(LoggerConfig.commonDataResourceManager.GetString("srAnalogue"), LoggingFunction.ToString());
                }

                // Any description without those prefixes is returned unchanged.
                return m_strDescription;
            }
            set { m_strDescription = value; }
        }

        /// <summary>
        /// The LoggingFunction
        /// </summary>
        public LoggingFunctionEnum LoggingFunction
        {
            get { return m_enLoggingFunctionEnum; }
            set 
            {
                m_enLoggingFunctionEnum = value;
                // The localized description is cached on every set, so LoggingFunctionDescription
                // is only current when the value goes through this setter rather than the field.
                m_strLoggingFunctionDescription = GetDescription(m_enLoggingFunctionEnum);
            }
        }

        /// <summary>
        /// The current is a Description
        /// </summary>
        public string LoggingFunctionDescription
        {
            get { return m_strLoggingFunctionDescription; }
        }

        /// <summary>
        /// All of the LoggingFunctions
        /// </summary>
        public LoggingFunctionConfigList LoggingFunctions = new LoggingFunctionConfigList();

        /// <summary>
        /// The channels xml document object
        /// </summary>
        public XmlDocument XMLDocument
        {
            // Throws if LoggerConfig is null, which the parameterless constructor leaves it as.
            get{ return LoggerConfig.XMLDocument; }
        }
      
        #region ChannelIds
        /// <summary>
        /// Channel identifiers
        /// </summary>
        public static string[] CHANNEL_IDS = { "D1a", "D1b", "A1", "D2a", "D2b", "A2", "Off", "A3", "A4", "A5", "A6", "A7" };
        public static string[] OLD_CHANNEL_IDS = { "1a", "1b", "1", "2a", "2b", "2" };
        #endregion
        /// <summary>
        /// L140 assigned tag that distinguishes between each measurement type
        /// examples: ID = 1, 1a, 1b, 2, 2a, 2b, 3, off
        /// </summary>
        public string ID = "";

        /// <summary>
        /// factory assigned sensor name, usually a model number
        /// </summary>
        public string SensorName = "";

        #region constructors/destructors
        /// <summary>
        /// Constructor For ChannelConfig
        /// </summary>
        /// <param name="objLoggerConfig">The LoggerConfig associated with this ChannelConfig</param>
        public ChannelConfig(LoggerConfig objLoggerConfig)
        {
            Init(objLoggerConfig);
        }

        public ChannelConfig()
            : this(null) { }

        /// <summary>
        /// Initializes this ChannelConfig
        /// </summary>
        public void Init(LoggerConfig objLoggerConfig)
        {
            // Eight names are appended to whatever a base or derived class already ignores, so the
            // change tracker skips identity, derived and XML-only properties. Adding another
            // ignored property here means raising the 8 and adding one more slot.
            string[] arProps = new string[m_arPropertiesToIgnore.Length + 8];
            m_arPropertiesToIgnore.CopyTo(arProps, 0);
            arProps[m_arPropertiesToIgnore.Length + 0] = "IsDirty";
            arProps[m_arPropertiesToIgnore.Length + 1] = "XMLDocument";
            arProps[m_arPropertiesToIgnore.Length + 2] = "ID";
            arProps[m_arPropertiesToIgnore.Length + 3] = "Description";
            arProps[m_arPropertiesToIgnore.Length + 4] = "SensorName";
            // The logging functions XML section name is listed as a property name so a subclass
            // exposing a property with that name is not tracked either.
            arProps[m_arPropertiesToIgnore.Length + 5] = XML_LOGGING_FUNCTIONS_SECTION;
            arProps[m_arPropertiesToIgnore.Length + 6] = "LoggingFunctionDescription";
            arProps[m_arPropertiesToIgnore.Length + 7] = XML_LOGGING_FUNCTIONS_SECTION;

            this.m_arPropertiesToIgnore = arProps;      
            this.LoggerConfig = objLoggerConfig;
            // Takes the snapshot after the ignore list and LoggerConfig are set, so a fresh object
            // starts clean; calling Init again re-snapshots and discards pending changes.
            AcceptChanges();
        }

        /// <summary>
        /// Initializes this ChannelConfig
        /// </summary>
        public virtual void Init(object[] args)
        {
            // Arguments other than a LoggerConfig in the first slot are ignored and leave the
            // object uninitialized.
            if (args.Length > 0)
            {
                if(args[0] is LoggerConfig)
                {
                    Init(args[0] as LoggerConfig);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the description of the Channel
        /// </summary>
        /// <returns>The description</returns>
        public string GetFullDescription()
        {
            string strFullDescription = "";
            // ID must be non-empty; an empty ID throws here. Only an analogue channel measuring
            // flow gets the "Analogue" prefix.
            if (char.ToUpper(ID[0]) == 'A')
            {
                if (LoggingFunction == LoggingFunctionEnum.Flow)
                {
                    strFullDescription += LoggerConfig.commonDataResourceManager.GetString("srAnalogue") + " ";
                }
            }

            // determine length of ending in 'a' or 'b', and set "s" to length of this ending
            int p = ID.Length - 1;   // p = last character of ID
            // Only a lowercase trailing a or b counts as a suffix, so the kept tail is two
            // characters for "D1a" and one for "A3": "D1a" gives p = 1 and s = 2, so the tail is
            // "1a".
            if ((ID[p] == 'a') || (ID[p] == 'b'))
                p--;
            int s = ID.Length - p;

        
            LoggingFunctionType lft = new LoggingFunctionType(LoggingFunction);
            strFullDescription += 
                string.Format(
                    "{0} {1}", 
                    lft.ToString(), 
                    ID.Substring(ID.Length - s)
                );


            return strFullDescription;
        }

        /// <summary>
        /// Gets the loggingFunctionconfig with the associated readings type
        /// </summary>
        /// <param name="eReadingsType">The type of readings to get the function config for</param>
        /// <returns>null if none were found</returns>
        public LoggingFunctionConfig GetLoggingFunctionConfig(ReadingsTypeEnum eReadingsType)
        {
            // Returns the first match only; with duplicate readings types, later entries are never
            // reached.
            LoggingFunctionConfig objLoggingFunctionConfig = null;
            foreach (LoggingFunctionConfig objLFConfig in LoggingFunctions)
            {
                if (objLFConfig.ReadingsType == eReadingsType)
                {
                    objLoggingFunctionConfig = objLFConfig;
                    break;
                }
            }

            return objLoggingFunctionConfig;
        }

        /// <summary>
        /// Gets any info from the given message that would be used for the ChannelConfig
        /// </summary>
        /// <param name="strMessage">Given the current XML info</param>
        /// <param name="arData">Returns all <identifiers, value></param>
        public virtual bool GetCustomChannelInfo(string strMessage, ref ArrayList arData)
        {
            return false;
        }

        /// <summary>
        /// vonverts Id in string to an index for channel ID field
        /// </summary>
        public static int idToIndex(string a_strID)
        {
            // Matching is case-insensitive; -1 means the ID is not in the table.
            return idToIndex(a_strID, CHANNEL_IDS);
        }

        /// <summary>
        /// converts id in string to an index for channel ID field
        /// </summary>
        public static int idToIndex(string a_strID, string[] a_arChannelIDs)
        {
            int intIndex = -1;

            for (int i = 0; i < a_arChannelIDs.Length; i++)
            {
                // a_strID must not be null.
                if (a_arChannelIDs[i].ToUpper() == a_strID.ToUpper())
                {
                    intIndex = i;
                    break;
                }
            }

            return intIndex; // return the  found channel index
        }

        /// <summary>
        /// Converts a given index to a channel IDs
        /// </summary>
        public static string IndexToID(int a_intIndex)
        {
            // No range check; an index outside 0..11 throws.
            return CHANNEL_IDS[a_intIndex];
        }

        /// <summary>
        /// Converts an old styles ID to a new CHANNEL_ID
        /// </summary>
        public static int OldStyleIDToIndex(string a_strID)
        {
            // Gives an index into the old table, which lines up with the first six new IDs, e.g.
            // "1a" gives 0, which is "D1a".
            return idToIndex(a_strID, ChannelConfig.OLD_CHANNEL_IDS);
        }
    

        /// <summary>
        /// Gets the description for the given LoggingFunction
        /// </summary>
        private string GetDescription(LoggingFunctionEnum a_enLoggingFunctionEnum)
        {
            string strDescription = "";

            // Values not listed leave the description empty.
            switch (a_enLoggingFunctionEnum)
            {
                case LoggingFunctionEnum.ChangeOfState:
                    {
                        strDescription = resourceManager.GetString("srChangeOfState");
                        break;
                    }	
                case LoggingFunctionEnum.Chlorine:
                    {
                        strDescription = resourceManager.GetString("srChlorine");
                        break;
                    }	
                case LoggingFunctionEnum.Colour:
                    {
                        strDescription = resourceManager.GetString("srColour");
                        break;
                    }	
                case LoggingFunctionEnum.Conductivity:
                    {
                        strDescription = resourceManager.GetString("srConductivity");
                        break;
                    }	
                case LoggingFunctionEnum.Depth:
                    {
                        strDescription = resourceManager.GetString("srDepth");
                        break;
                    }	
                case LoggingFunctionEnum.DissolvedOxygen:
                    {
                        strDescription = resourceManager.GetString("srDissolvedOxygen");
                        break;
                    }	
                case LoggingFunctionEnum.Flow:
                    {
                        strDescription = resourceManager.GetString("srFlow");
                        break;
                    }	
                case LoggingFunctionEnum.Height:
                    {
                        strDescription = resourceManager.GetString("srHeight");
                        break;
                    }	
                case LoggingFunctionEnum.None:
                    {
                        strDescription = resourceManager.GetString("srNone");
                        break;
                    }	
                case LoggingFunctionEnum.pH:
                    {
                        strDescription = resourceManager.GetString("srPH");
                        break;
                    }	
                case LoggingFunctionEnum.Pressure:
                    {
                        strDescription = resourceManager.GetString("srPressure");
                        break;
                    }	
                case LoggingFunctionEnum.Rainfall:
                    {
                        strDescription = resourceManager.GetString("srRainfall");
                        break;
                    }	
                case LoggingFunctionEnum.REDOX:
                    {
                        strDescription = resourceManager.GetString("srREDOX");
                        break;
                    }	
                case LoggingFunctionEnum.Temperature:
                    {
                        strDescription = resourceManager.GetString("srTemperature");
                        break;
                    }	
                case LoggingFunctionEnum.Turbidity:
                    {
                        strDescription = resourceManager.GetString("srTurbidity");
                        break;
                    }	
                case LoggingFunctionEnum.Unknown:
                    {
                        strDescription = resourceManager.GetString("srUnknown");
                        break;
                    }	
                case LoggingFunctionEnum.Volume:
                    {
                        strDescription = resourceManager.GetString("srVolume");
                        break;
                    }	
            }

            return strDescription;
        }

        /// <summary>
        /// Returns the type of loggingFunctionConfig this ChannelConfig object should be using
        /// </summary>
        public virtual Type GetLoggingFunctionConfigType()
        {
            return typeof(LoggingFunctionConfig);
        }

        #region Loading/SavingXML
        /// <summary>
        /// Loads this ChannelConfig XML info from objChannelConfigElement 
        /// </summary>
        /// <param name="objChannelConfigNode">The xml config node</param>
        protected virtual bool LoadChannelXML(XmlElement objChannelConfigNode)
        {
            return true;
        }

        /// <summary>
        /// Gets the first decendant with the name specified.
        /// </summary>
        /// <param name="name">Name of node to find.</param>
        /// <param name="elParent">The parent node</param>
        XmlElement GetChildElement(string name, XmlElement elParent)
        {
            // Looks only at direct children, not deeper descendants, and returns the first match.
            foreach (XmlNode el in elParent.ChildNodes)
            {
                if (el is XmlElement)
                {
                    if (el.Name == name)
                    {
                        return el as XmlElement;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads this ChannelConfig XML info from objChannelConfigElement 
        /// </summary>
        /// <param name="objChannelXmlElement">The xml config node</param>
        public bool LoadXMLData(XmlElement objChannelXmlElement)
        {
            bool bLoad = true;

            // ID, Description, SensorName and MeasurementType are read first because the custom
            // section and logging functions loaded after them may rely on them.
            ID = LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "id", LoggerConfig.commonDataResourceManager.GetString("srNoIDFoundForChannel")).Trim();
            Description = LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "Description", LoggerConfig.commonDataResourceManager.GetString("srNoDescriptionFoundForChannel"));
            SensorName = LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "SensorName", LoggerConfig.commonDataResourceManager.GetString("srNoSensorNameFoundForSite"));
            // Enum.Parse throws if the attribute holds an unknown name, including the fallback
            // message used when the attribute is missing.
            LoggingFunction = (LoggingFunctionEnum)Enum.Parse(typeof(LoggingFunctionEnum),LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "MeasurementType", LoggerConfig.commonDataResourceManager.GetString("srNoMeasurementTypeFoundForSite")));

            /////////////////////////////////////////////////////////////////////////////
            // Load any custom XML stuff for the channel
            if (LoggerConfig.GetCustomSectionName().Length > 0)
            {
                // Only the first direct child with the custom name is loaded; a false result from
                // it is passed back but does not stop the logging functions loading.
                XmlElement el = GetChildElement(LoggerConfig.GetCustomSectionName(), objChannelXmlElement);
                if (el != null)
                {
                    bLoad = LoadChannelXML(el as XmlElement);
                }
            }

            /////////////////////////////////////////////////////////////////////////////
            // Load the logging functions
            XmlNodeList objXMLNodes = objChannelXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
            foreach (XmlElement objLFElement in objXMLNodes)
            {
                // The created type must have a constructor taking a ChannelConfig, or
                // CreateInstance throws.
                LoggingFunctionConfig objLFConfig = 
                    Activator.CreateInstance(GetLoggingFunctionConfigType(), new object[] { this }) as LoggingFunctionConfig;

                if (objLFConfig.LoadXMLData(objLFElement))
                    this.LoggingFunctions.Add(objLFConfig);
            }

            return bLoad;
        }


        /// <summary>
        /// Saves this ChannelConfig XML info to objChannelConfigElement
        /// </summary>
        /// <param name="objChannelConfigElement">Config XML node</param>
        protected virtual bool SaveChannelXML(XmlElement objChannelConfigElement)
        {
            return true;
        }

        /// <summary>
        /// Saves this ChannelConfig XML info to objChannelConfigElement 
        /// </summary>
        /// <param name="objChannelXmlElement">The xml config node</param>
        public bool GetXMLData(XmlElement objChannelXmlElement)
        {
            bool bSave = true;
            // Description is written through its getter, so a stored "srDigital" or "srAnalogue"
            // prefix is saved already replaced by the function name.
            objChannelXmlElement.SetAttribute("id", ID);

            objChannelXmlElement.SetAttribute("Description", Description);

            objChannelXmlElement.SetAttribute("SensorName", SensorName);
            
            objChannelXmlElement.SetAttribute("MeasurementType", LoggingFunction.ToString());

            /////////////////////////////////////////////////////////////////////////////
            // Save any custom XML stuff for the channel
            if (LoggerConfig.GetCustomSectionName().Length > 0)
            {
                // Matching by name() in the XPath avoids namespace-prefix issues and catches every
                // old copy, so repeated saves never stack custom sections.
                string strXPath = string.Format("./*[name()='{0}']", LoggerConfig.GetCustomSectionName());

                XmlNodeList objXMLNodes = objChannelXmlElement.SelectNodes(strXPath);
                foreach (XmlElement objCustomConfigElement in objXMLNodes)
                    objChannelXmlElement.RemoveChild(objCustomConfigElement);

                // The custom element is created in the channel's namespace, unlike the logging
                // function elements created below.
                XmlElement objChannelConfig = objChannelXmlElement.AppendChild(XMLDocument.CreateElement(LoggerConfig.GetCustomSectionName(), objChannelXmlElement.NamespaceURI)) as XmlElement;
                bSave = bSave && SaveChannelXML(objChannelConfig);

                // An empty custom section is dropped so files without device-specific data stay
                // unchanged.
                if (!objChannelConfig.HasAttributes && objChannelConfig.IsEmpty)
                {
                    objChannelXmlElement.RemoveChild(objChannelConfig); // Get rid of the element since it's empty
                }
            }

            /////////////////////////////////////////////////////////////////////////////
            // Save the logging functions
            if (LoggingFunctions.Count > 0)
            {
                // Existing XML is updated in place rather than rebuilt, so attributes and children
                // this class does not write are kept.
                XmlNodeList objLFsNodes = objChannelXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTIONS_SECTION);
                XmlElement objLFsElement = null;
                bool bCreatedLFsConfigElement = false;
                // A new wrapper is appended only after it is filled, at the end of the method.
                if (objLFsNodes.Count == 0)
                {
                    objLFsElement = XMLDocument.CreateElement(XML_LOGGING_FUNCTIONS_SECTION);
                    bCreatedLFsConfigElement = true;
                }
                else
                {
                    objLFsElement = (XmlElement)objLFsNodes.Item(0);

                    //Remove any loggingfunctions from the currentlist that are no longer in the 'main' list
                    XmlNodeList objLFXMLNodes = objLFsElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
                    // Elements are collected first and removed afterwards because removing nodes
                    // while enumerating a live XmlNodeList skips entries.
                    ArrayList arRemove = new ArrayList();
                    foreach (XmlElement objLFTmpElement in objLFXMLNodes)
                    {
                        string strLFType = objLFTmpElement.GetAttribute("Type");
                        bool bFound = false;
                        foreach (LoggingFunctionConfig objLFTmpConfig in LoggingFunctions)
                        {
                            // Elements are matched by the "Type" attribute against
                            // ReadingsType.ToString(true), the same form LoggingFunctionConfig
                            // writes.
                            if (objLFTmpConfig.ReadingsType.ToString(true).Equals(strLFType))
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                            arRemove.Add(objLFTmpElement);
                    }
                    foreach (XmlElement objLFTmpElement in arRemove)
                    {
                        objLFsElement.RemoveChild(objLFTmpElement);
                    }
                }

                foreach (LoggingFunctionConfig objLFConfig in LoggingFunctions)
                {
                    bool bCreatedLFConfigElem = false;
                    XmlElement objLFElement = null;
                    XmlNodeList objLFXMLNodes = objLFsElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
                    foreach (XmlElement objLFTmpElement in objLFXMLNodes)
                    {
                        string strLFType = objLFTmpElement.GetAttribute("Type");
                        if (objLFConfig.ReadingsType.ToString(true).Equals(strLFType))
                        {
                            objLFElement = objLFTmpElement;
                            break;
                        }
                    }

                    if (objLFElement == null)
                    {
                        objLFElement = XMLDocument.CreateElement(XML_LOGGING_FUNCTION_SECTION);
                        bCreatedLFConfigElem = true;
                    }

                    // A new element whose save fails is not attached; an existing element is left
                    // in place even if its save fails.
                    if (objLFConfig.GetXMLData(objLFElement))
                    {
                        if (bCreatedLFConfigElem)
                        {
                            objLFsElement.AppendChild(objLFElement);
                        }
                    }
                }

                if (bCreatedLFsConfigElement)
                {
                    objChannelXmlElement.AppendChild(objLFsElement);
                }
            }

            return bSave;
        }

        #endregion
    }
}
