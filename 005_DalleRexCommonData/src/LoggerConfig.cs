/*
 * Holds one logger site's settings and channel list, and loads and saves them as XML. Loading
 * checks the root element's namespace for a version, then reads the Site ID, the LoggerConfig
 * attributes, Notes, an optional custom section, VirtualSite and the Channel elements. The Channel
 * elements become ChannelConfig objects created by reflection. Saving reopens the file named by
 * FileName, if it exists, and updates it in place so that content it does not manage survives.
 * Both directions switch the thread culture to en-GB and restore it afterwards, and they only
 * populate the XMLDocument field for the length of the call. Subclasses change behaviour through
 * the virtual hooks for the custom section, the channel type and the channel constructor
 * arguments.
 */
using System;
using System.Collections;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using System.Resources;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.IO;
using System.Globalization;
using System.Threading;

namespace DalleRex.CommonData
{
    public class LoggerConfig : PropertyChangeTracker
	{
        /// <summary>
        /// Both load and save switch the thread culture to this value, so the Parse calls and
        /// number formatting read and write numbers the same way.
        /// </summary>
        public const string DEFAULT_CULTURE = "en-GB";
        /// <summary>
        /// Written into the root namespace with two decimals on save, so 1.05 becomes ".../1.05".
        /// </summary>
        public const double XML_VERSION = 1.05;
        private const string XML_HEADER = "PWCML";
        /// <summary>
        /// On load, the version is taken from whatever follows this prefix and one separator
        /// character in the root namespace.
        /// </summary>
        private const string XML_HEADER_NAMESPACE = "http://www.vendor.example/dallerex";
        private const string XML_CONFIG_SECTION = "LoggerConfig";
        private const string XML_CHANNELS_SECTION = "Channels";
        private const string XML_CHANNEL_SECTION = "Channel";

        /// <summary>
        /// Only non-null during LoadXMLData or GetXMLData; both clear it in their finally blocks,
        /// so XMLDocument returns null outside those calls.
        /// </summary>
        private XmlDocument m_objXMLDocument = null;
        /// <summary>
        /// LoadXMLData(string) sets this, and GetXMLData merges into the file it names when that
        /// file exists.
        /// </summary>
        private string m_strFileName = "";

        private string m_strSiteName = "";
        private string m_strLoggerFamily = "";
        
        private bool m_blnAutoExport = false;

        private string m_strDescription = "";
        private string m_strPhoneNumber = "";
        private string m_strNotes = "";

        private string m_strSerialNumber = "";
        private string m_strSiteID = "";
        private string m_strHardwareVersion = "";
        private string m_strSoftwareVersion = "";

        private string m_strVirtualSiteName = "";
        private bool m_blnHasVirtualSite = false;

        /// <summary>
        /// Overwritten by the version parsed from the root namespace on each successful header
        /// read.
        /// </summary>
        public double ConfigVersion = 1.05;

        /// <summary>
        /// Supplies the localized exception messages raised when required XML parts are missing.
        /// </summary>
        public static ResourceManagerEx commonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Only its NumberFormat is used, in GetXMLAttributeDouble.
        /// </summary>
        private static CommonLib.LanguageConversion lc = new CommonLib.LanguageConversion();


        #region Properties
        public virtual string SerialNumber
        {
            get { return m_strSerialNumber; }
            set
            {
                m_strSerialNumber = value;
            }
        }
        public virtual string HardwareVersion
        {
            get { return m_strHardwareVersion; }
            set
            {
                m_strHardwareVersion = value;
            }
        }
        public virtual string SoftwareVersion
        {
            get { return m_strSoftwareVersion; }
            set
            {
                m_strSoftwareVersion = value;
            }
        }

        /// <summary>
        /// This may include a paging header on the end.
        /// </summary>
        public virtual string SiteName
        {
            get { return m_strSiteName; }
            set
            {
                // Strips NUL characters. A null value throws NullReferenceException from Replace.
                m_strSiteName = value.Replace("\0", "");
            }
        }

        public virtual string SiteID
        {
            get { return m_strSiteID; }
            set
            {
                m_strSiteID = value;
            }
        }

        public virtual string LoggerFamily
        {
            get { return m_strLoggerFamily; }
            set
            {
                m_strLoggerFamily = value.Replace("\0", "");
            }
        }

        public bool AutoExport
        {
            get { return m_blnAutoExport; }
            set { m_blnAutoExport = value; }
        }

        public string LoggerDescription
        {
            get { return m_strDescription; }
            set
            {
                // Routes through a virtual method so a subclass can change what assigning the
                // description does.
                SetLoggerDescription(value);
            }
        }
        protected virtual void SetLoggerDescription(string description)
        {
            m_strDescription = description;
        }

        public virtual string PhoneNumber
        {
            get
            {
                return m_strPhoneNumber;
            }
            set
            {
                m_strPhoneNumber = value.Replace("\0", "");
            }
        }

        public virtual string Notes
        {
            get { return m_strNotes; }
            set
            {
                m_strNotes = value.Replace("\0", "");
            }
        }

        public virtual string VirtualSiteName
        {
            get { return m_strVirtualSiteName; }
            // Unlike SiteName and the other text setters, this one keeps NUL characters.
            set { m_strVirtualSiteName = value; }
        }

        public bool HasVirtualSite
        {
            get { return m_blnHasVirtualSite; }
            set { m_blnHasVirtualSite = value; }
        }

        public XmlDocument XMLDocument
        {
            get
            {
                return m_objXMLDocument;
            }
        }

        public string FileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }

        #endregion

        #region Constructors

        public LoggerConfig()
            : this("")
        {
        }

        public LoggerConfig(string strSiteName)
		{
            // Arrays cannot grow, so the inherited ignore list is copied into one three slots
            // longer. IsDirty, XMLDocument and the Channels section name are added to it.
            string[] newArr = new string[m_arPropertiesToIgnore.Length + 3];
            m_arPropertiesToIgnore.CopyTo(newArr, 0);
            newArr[m_arPropertiesToIgnore.Length + 0] = "IsDirty";
            newArr[m_arPropertiesToIgnore.Length + 1] = "XMLDocument";
            newArr[m_arPropertiesToIgnore.Length + 2] = XML_CHANNELS_SECTION;
            m_arPropertiesToIgnore = newArr;
			// Goes through the SiteName setter, so NUL characters are stripped. AcceptChanges then
			// runs after the name is set.
			this.SiteName = strSiteName;
            this.AcceptChanges();
		}

		#endregion
		

        #region XML Helpers

        public static float GetXMLAttributeSingle(XmlNode objXMLNode, string strItem, string strError)
        {
            // A node that is not an element becomes null here. The element overload then throws
            // NullReferenceException instead of the LoggedConfigException that the string overload
            // raises.
            return GetXMLAttributeSingle(objXMLNode as XmlElement, strItem, strError);
        }
        public static float GetXMLAttributeSingle(XmlElement objXMLElement, string strItem, string strError)
        {
            // Single.Parse uses the thread culture, which is en-GB during LoadXMLData. A missing
            // attribute with an empty strError yields "", which throws FormatException.
            return Single.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static UInt16 GetXMLAttributeUShort(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeUShort(objXMLNode as XmlElement, strItem, strError);
        }
        public static UInt16 GetXMLAttributeUShort(XmlElement objXMLElement, string strItem, string strError)
        {
            return UInt16.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static Int16 GetXMLAttributeShort(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeShort(objXMLNode as XmlElement, strItem, strError);
        }
        public static Int16 GetXMLAttributeShort(XmlElement objXMLElement, string strItem, string strError)
        {
            return Int16.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static Byte GetXMLAttributeByte(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeByte(objXMLNode as XmlElement, strItem, strError);
        }
        public static Byte GetXMLAttributeByte(XmlElement objXMLElement, string strItem, string strError)
        {
            return Byte.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static double GetXMLAttributeDouble(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeDouble(objXMLNode as XmlElement, strItem, strError);
        }
        public static double GetXMLAttributeDouble(XmlElement objXMLElement, string strItem, string strError)
        {
            // Unlike the other numeric readers, this parses with lc's NumberFormat instead of the
            // thread culture.
            return Double.Parse(GetXMLAttributeString(objXMLElement, strItem, strError), lc.NumberFormat);
        }

        public static float GetXMLAttributeFloat(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeFloat(objXMLNode as XmlElement, strItem, strError);
        }
        public static float GetXMLAttributeFloat(XmlElement objXMLElement, string strItem, string strError)
        {
            return float.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static bool GetXMLAttributeBoolean(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeBoolean(objXMLNode as XmlElement, strItem, strError);
        }
        public static bool GetXMLAttributeBoolean(XmlElement objXMLElement, string strItem, string strError)
        {
            return Boolean.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static uint GetXMLAttributeUInt(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeUInt(objXMLNode as XmlElement, strItem, strError);
        }
        public static uint GetXMLAttributeUInt(XmlElement objXMLElement, string strItem, string strError)
        {
            return uint.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }

        public static int GetXMLAttributeInt(XmlNode objXMLNode, string strItem, string strError)
        {
            return GetXMLAttributeInt(objXMLNode as XmlElement, strItem, strError);
        }
        public static int GetXMLAttributeInt(XmlElement objXMLElement, string strItem, string strError)
        {
            return Int32.Parse(GetXMLAttributeString(objXMLElement, strItem, strError));
        }


        public static string GetXMLAttributeString(XmlNode objXMLNode, string strItem, string strError)
        {
            string strReturnString = "";

            // Only element nodes carry attributes, so other node types raise
            // LoggedConfigException.
            if (objXMLNode.NodeType == XmlNodeType.Element)
                strReturnString = GetXMLAttributeString(objXMLNode as XmlElement, strItem, strError);
            else
                throw new LoggedConfigException("Node not an element type");

            return strReturnString;
        }
        public static string GetXMLAttributeString(XmlElement objXMLElement, string strItem, string strError)
        {
            string strReturnString = "";

            // A present attribute is returned even when empty. A missing one throws with strError
            // as its message, or yields "" when strError is empty, which marks the attribute as
            // optional.
            if (objXMLElement.HasAttribute(strItem)) 
                strReturnString = objXMLElement.GetAttribute(strItem);
            else if (strError != "")
                throw new LoggedConfigException(strError);
            return strReturnString;
        }

        public static bool GetXMLAttributeBool(XmlElement objXMLElement, string strItem, bool blnDefault)
        {
            string strReturnString = "";

            // A missing attribute returns the default. A present value that is not "True" or
            // "False" (in any letter case) makes Boolean.Parse throw FormatException.
            if (objXMLElement.HasAttribute(strItem))
                strReturnString = objXMLElement.GetAttribute(strItem);
            else
                return blnDefault;
            return Boolean.Parse(strReturnString);
        }


        #endregion

        #region Methods

        public LoggerConfig Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same Channels list object and
            // channel instances with the original.
            return MemberwiseClone() as LoggerConfig;
        }

        public ChannelConfig GetChannelConfig(string strID)
        {
            ChannelConfig objReturnChannel = null;

            foreach(ChannelConfig objChannelConfig in Channels)
            {
                // Compares IDs case-insensitively by upper-casing both sides and returns the first
                // match, or null if none matches. A null strID throws.
                if (objChannelConfig.ID.ToUpper() == strID.ToUpper())
                {
                    objReturnChannel = objChannelConfig;
                    break;
                }
            }
            return objReturnChannel;
        }

        public string GetFullChannelDescription(string strChannelID)
        {
            ChannelConfig objChannelConfig = GetChannelConfig(strChannelID);
            if (objChannelConfig != null)
                strChannelID = objChannelConfig.GetFullDescription();
            return strChannelID;
        }

        /// <summary>
        /// Inherited loggers can overide this method to provide custom logger specific fields.
        /// arData is an Array of new ArrayLists where arData[n] is a row in a resulting table
        /// and within this row arData[n][0] is the type (string, e.g. setpoints) and arData[n][0]
        /// is info that relates to the type (setpoint field (name, value, value description))
        /// </summary>
        /// <returns> If true, the method has successfully handled the event for this logger
        ///           if false, use the default action
        /// </returns>
        public virtual bool GetCustomLoggerInfo(string strMessage, ref ArrayList arData)
        { 
            return false;
        }

        public virtual string GetCustomSectionName()
        {
            // Names the child element of LoggerConfig that holds subclass-specific settings. An
            // empty name makes both load and save skip the custom section.
            return LoggerFamily;
        }

        #endregion

        public virtual bool IsAutoExport()
        {
            return AutoExport;
        }

        public virtual Type GetChannelConfigType()
        {
            // LoadXMLData passes this type to Activator.CreateInstance with the result of
            // GetChannelArgs. The type must have a public constructor that accepts those
            // arguments, or creation throws.
            return typeof(ChannelConfig);
        }

        public virtual object[] GetChannelArgs(XmlElement e)
        {
            // By default each channel is constructed with this LoggerConfig as its only argument.
            return new object[] { this };
        }

        /// <summary>
        /// LoadXMLData clears and refills this list. GetXMLData writes it to the Channels element,
        /// adding, updating and removing Channel elements to match.
        /// </summary>
        public ChannelConfigList Channels = new ChannelConfigList();

        #region Xml Loading
        protected virtual void LoadXMLLoggerConfigSection(XmlElement objLoggerConfigElement)
        {
        }
        protected virtual void LoadXMLLoggerConfigFinished(XmlElement objLoggerConfigElement)
        {
            // Runs last in a successful load. An override that does not call the base version
            // leaves AcceptChanges uncalled.
            this.AcceptChanges();
        }
        #endregion

        public bool LoadXMLData(string strFileName)
        {
            XmlDocument doc;


            try
            {
                doc = new XmlDocument();
                // With a null resolver, the document load does not fetch external resources such
                // as DTDs.
                doc.XmlResolver = null;

                // Set before loading, so a later GetXMLData merges into this file even if this
                // load fails.
                FileName = strFileName;
                doc.Load(FileName);

                return LoadXMLData(doc);
            }
            catch (Exception e)
            {
                // Every failure, including a LoggedConfigException from the parse below, is logged
                // and reported as false rather than thrown.
                ApplicationLog.Instance.Error(e);
            }

            return false;
        }
        
        public bool LoadXMLData(XmlDocument doc)
        {
            // For reading and writing doubles need to remember a thread's culture info
            CultureInfo ciOriginal = Thread.CurrentThread.CurrentCulture;
            // Must come before any Parse call; the finally block restores the original culture
            // even when parsing throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);
            bool result = false;
            try
            {
                // Get the top of the XML document
                m_objXMLDocument = doc;
                // Searches the whole document, so the header element need not be the root; the
                // first match is used.
                XmlNodeList objXMLNodeList = XMLDocument.GetElementsByTagName(XML_HEADER);
                string strNamespace = "";
                if (objXMLNodeList.Count > 0)
                {
                    strNamespace = objXMLNodeList[0].NamespaceURI;
                    // When the element has no namespace URI, the xmlns attribute is read instead.
                    // If the element has no attributes at all, strNamespace stays "" and the
                    // Substring below throws.
                    if (strNamespace.Length == 0)
                    {
                        if (objXMLNodeList[0].Attributes.Count > 0)
                        {
                            // Version 1.04 changed from namespace to attribute for whatever reason

                            strNamespace = LoggerConfig.GetXMLAttributeString(objXMLNodeList[0],
                                "xmlns",
                                commonDataResourceManager.GetString(
                                    "srNoSiteNameFoundForSite"));

                        }

                    }
                    // Takes the text after "namespace/". Example: ".../dallerex/1.05" gives
                    // "1.05". A namespace shorter than the constant throws.
                    string strVersion = strNamespace.Substring(XML_HEADER_NAMESPACE.Length + 1, strNamespace.Length - XML_HEADER_NAMESPACE.Length - 1);
                    ConfigVersion = LanguageConversion.NumberSeparatorDouble(strVersion);
                    // Load the Site Name
                    objXMLNodeList = XMLDocument.GetElementsByTagName("Site");
                    // The first Site element anywhere in the document is used, and its ID
                    // attribute is required.
                    if (objXMLNodeList.Count == 0)
                    {
                        throw new LoggedConfigException(commonDataResourceManager.GetString("srNoConfigInformationFound"));
                    }
                    SiteName = GetXMLAttributeString(objXMLNodeList[0],
                        "ID",
                        commonDataResourceManager.GetString(
                        "srNoSiteNameFoundForSite"));

                     // Load the specifics
                    objXMLNodeList = XMLDocument.GetElementsByTagName(XML_CONFIG_SECTION);
                    // The first LoggerConfig element anywhere in the document is used, even one
                    // outside Site.
                    if (objXMLNodeList.Count == 0)
                    {
                        throw new LoggedConfigException(
                            commonDataResourceManager.GetString(
                            "srNoConfigInformationFound"));
                    }
                    XmlElement objLoggerConfigElement = objXMLNodeList[0] as XmlElement;
                  
                    // SerialNumber, LoggerFamily and LoggerDescription are required and throw if
                    // absent; the remaining attributes default to "".
                    SerialNumber = GetXMLAttributeString(objLoggerConfigElement,
                        "SerialNumber",
                        commonDataResourceManager.GetString(
                            "srNoSerialNumberFoundForSite"));
                    // LoggerFamily must be read before the custom section lookup, because
                    // GetCustomSectionName returns it by default.
                    LoggerFamily = GetXMLAttributeString(objLoggerConfigElement,
                        "LoggerFamily",
                        commonDataResourceManager.GetString(
                            "srNoLoggerFamilyFoundForSite"));

                    LoggerDescription = GetXMLAttributeString(objLoggerConfigElement,
                        "LoggerDescription",
                        commonDataResourceManager.GetString(
                            "srNoLoggerDescriptionFoundForSite"));

                    PhoneNumber = GetXMLAttributeString(objLoggerConfigElement,
                        "PhoneNumber",
                        "");

                    SoftwareVersion = GetXMLAttributeString(objLoggerConfigElement,
                        "SoftwareVersion",
                        "");

                    HardwareVersion = GetXMLAttributeString(objLoggerConfigElement,
                        "HardwareVersion",
                        "");

                    SiteID = GetXMLAttributeString(objLoggerConfigElement,
                        "SiteID",
                        "");

                    // GetElementsByTagName searches every descendant, so a Notes element inside a
                    // nested section is taken if it comes first in document order.
                    XmlNodeList objXMLNodeList2 = objLoggerConfigElement.GetElementsByTagName("Notes");
                    if (objXMLNodeList2.Count > 0)
                        Notes = objXMLNodeList2[0].InnerText;


                    if (GetCustomSectionName().Length > 0)
                    {
                        // find child of Logger Config with name
                        XmlElement objChild = null;
                        string strChildName = GetCustomSectionName();
                        try
                        {
                            // Only direct children are checked first. This prefers a section
                            // directly under LoggerConfig over one with the same name further
                            // down.
                            foreach (XmlNode node in objLoggerConfigElement.ChildNodes)
                            {
                                if (node is XmlElement)
                                {
                                    if (node.Name == strChildName)
                                    {
                                        objChild = node as XmlElement;
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while scanning is logged, and the descendant search below
                            // runs instead.
                            ApplicationLog.Instance.Error(ex);
                        }
                        if (objChild == null)
                        {

                            // Added for CW1 support
                            objXMLNodeList = objLoggerConfigElement.GetElementsByTagName(GetCustomSectionName());
                            if (objXMLNodeList.Count > 0)
                                LoadXMLLoggerConfigSection(objXMLNodeList[0] as XmlElement);
                        }
                        else
                        {
                            LoadXMLLoggerConfigSection(objChild);
                        }

                    }

                    XmlNodeList vsl = objLoggerConfigElement.GetElementsByTagName("VirtualSite");
                    if (vsl.Count > 0)
                    {
                        m_strVirtualSiteName = GetXMLAttributeString(vsl[0], "Name", "");
                        // A VirtualSite element without HasVirtualSite yields "", which
                        // Boolean.Parse rejects with FormatException.
                        m_blnHasVirtualSite = GetXMLAttributeBoolean(vsl[0], "HasVirtualSite", "");
                    }

                    // Read the channels
                    XmlNodeList objNodeList = objLoggerConfigElement.GetElementsByTagName(XML_CHANNEL_SECTION);
                    Channels.Clear();
                    foreach (XmlElement element in objNodeList)
                    {
                        object[] args = this.GetChannelArgs(element);
                        
                        // Each channel is created from the subclass-chosen type and arguments. It
                        // is kept only when its own LoadXMLData returns true.
                        ChannelConfig objChannel = Activator.CreateInstance(this.GetChannelConfigType(), args) as ChannelConfig;
                        if (objChannel.LoadXMLData(element))
                            Channels.Add(objChannel);
                    }
                    LoadXMLLoggerConfigFinished(objLoggerConfigElement);
                    // Only this path returns true.
                    result = true;
                }
                else
                {
                    // Check to see if this is an old format PWPL file
                    objXMLNodeList = XMLDocument.GetElementsByTagName("PWPLCML");
                    // A file with this older root is recognised but nothing is loaded from it; the
                    // method returns false without throwing.
                    if (objXMLNodeList.Count > 0)
                    {
                    }
                    else
                        throw new LoggedConfigException(commonDataResourceManager.GetString("srNotADalleRexConfigFile"));
                }
            }
            finally
            {
                // Runs whether loading succeeded or threw, so XMLDocument is null after every
                // call.
                m_objXMLDocument = null;

                Thread.CurrentThread.CurrentCulture = ciOriginal;
            }
            return result;
        }

        #region Xml Saving


        /// <summary>
        /// Inheriting loggers should override this to provide very
        /// specific XmlElement arrangements
        /// </summary>
        /// <param name="objLoggerConfigElement"></param>
        protected virtual void SaveXMLLoggerConfigSection(XmlElement objLoggerConfigElement)
        {
            
        }
        protected virtual void SaveXMLLoggerConfigFinished(XmlElement objLoggerConfigElement)
        {
        }

        public static bool SaveRemote()
        {
            // Uses a throwaway instance only to run SaveRemoteEx. It returns false in the Viewer
            // application or when the user answers No, and true when the user answers Yes.
            LoggerConfig lc = new LoggerConfig();
            return lc.SaveRemoteEx();
        }

        private bool SaveRemoteEx()
        {
            if (SystemSettings.Instance.Application == SystemSettings.AppType.Viewer)
            {
                // This app cannot save to remote
                return false;
            }
            if (ModelessMessageBox.Show(commonDataResourceManager.GetString("srSaveRemote"), "DalleRexNet", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                return true;
            }
            return false;
        }

        public XmlDocument CreateXmlDoc() {
            XmlDocument doc = new XmlDocument();
            // Builds the XML through GetXMLData, so the merge with any existing file applies here
            // too, then parses that string into a new document.
            doc.LoadXml(this.GetXMLData());
            return doc;
        }
        
        public string GetXMLData()
        {
            string strReturn = "";
            // The wait cursor is reset in the finally block below.
            Cursor.Current = Cursors.WaitCursor;
            m_objXMLDocument = new XmlDocument();
            m_objXMLDocument.XmlResolver = null;

            // If the file exists add to it (to keep any customised user information)
            // otherwise start fresh
            if (File.Exists(m_strFileName)) 
                XMLDocument.Load(m_strFileName);

            // For reading and writing doubles need to remember a thread's culture info
            CultureInfo ciOriginal = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);
            try
            {
                // Write out the file header
                XmlElement objXMLDocumentHeader = XMLDocument.DocumentElement;
                if (objXMLDocumentHeader == null)
                    objXMLDocumentHeader = XMLDocument.AppendChild(XMLDocument.CreateElement(XML_HEADER)) as XmlElement;

                // Example: XML_VERSION 1.05 formatted with F2 gives the namespace followed by
                // "/1.05", which LoadXMLData parses back into ConfigVersion.
                objXMLDocumentHeader.SetAttribute("xmlns", string.Format("{0}/{1:F2}", XML_HEADER_NAMESPACE, XML_VERSION));
                
                XmlNodeList objXMLNodeList = objXMLDocumentHeader.GetElementsByTagName("Site");
                XmlElement objXMLElement = null;
                // Each section below is looked up first and created only when missing, so repeated
                // saves update the same elements rather than adding duplicates.
                if (objXMLNodeList.Count > 0)
                    objXMLElement = objXMLNodeList[0] as XmlElement;
                else
                    objXMLElement = objXMLDocumentHeader.AppendChild(
                        XMLDocument.CreateElement("Site")) as XmlElement;
                objXMLElement.SetAttribute("ID", SiteName);
                objXMLNodeList = objXMLElement.GetElementsByTagName(XML_CONFIG_SECTION);
                XmlElement objLoggerConfigElement = null;
                if (objXMLNodeList.Count > 0)
                    objLoggerConfigElement = objXMLNodeList[0] as XmlElement;
                else
                    objLoggerConfigElement = objXMLElement.AppendChild(
                        XMLDocument.CreateElement(XML_CONFIG_SECTION)) as XmlElement;



                // Write out the loggerconfig file and then the channel information
                objLoggerConfigElement.SetAttribute("SerialNumber", SerialNumber);
                objLoggerConfigElement.SetAttribute("LoggerFamily", LoggerFamily);
                objLoggerConfigElement.SetAttribute("LoggerDescription", LoggerDescription);
                objLoggerConfigElement.SetAttribute("PhoneNumber", PhoneNumber);
                objLoggerConfigElement.SetAttribute("SoftwareVersion", SoftwareVersion);
                objLoggerConfigElement.SetAttribute("HardwareVersion", HardwareVersion);
                objLoggerConfigElement.SetAttribute("SiteID", SiteID);
                
                objXMLNodeList = objLoggerConfigElement.GetElementsByTagName("Notes");
                XmlElement objXMLNoteOnlyElement = null;
                if (objXMLNodeList.Count > 0)
                    objXMLNoteOnlyElement = objXMLNodeList[0] as XmlElement;
                else
                    objXMLNoteOnlyElement = objLoggerConfigElement.AppendChild(
                        XMLDocument.CreateElement("Notes")) as XmlElement;

                // Replaces any existing content of the Notes element with the current text.
                objXMLNoteOnlyElement.InnerText = Notes;

                // Write out any logger specific information.
                if (GetCustomSectionName().Length > 0)
                {
                    objXMLNodeList = objLoggerConfigElement.GetElementsByTagName(GetCustomSectionName());
                    // A missing section is created first so that the loop below finds one to
                    // replace.
                    if (objXMLNodeList.Count == 0)
                    {
                        // This is a new section to write, so create it
                        objLoggerConfigElement.AppendChild(objLoggerConfigElement.OwnerDocument.CreateElement(GetCustomSectionName()));
                        objXMLNodeList = objLoggerConfigElement.GetElementsByTagName(GetCustomSectionName());
                    }
                    // Make sure that we only edit children of Logger Config
                    for (int i = 0; i < objXMLNodeList.Count; i++)
                    {
                        XmlElement elem = (XmlElement)objXMLNodeList[i];
                        // Matches at deeper levels are skipped. The first direct child is removed
                        // and a fresh empty element is appended, so the section is rebuilt from
                        // scratch by SaveXMLLoggerConfigSection and moves to the end of
                        // LoggerConfig.
                        if (objLoggerConfigElement == elem.ParentNode)
                        {
                            objLoggerConfigElement.RemoveChild(elem);
                            XmlElement objCustomLoggerSection =
                                (XmlElement)objLoggerConfigElement.AppendChild(
                                    XMLDocument.CreateElement(GetCustomSectionName()));
                            this.SaveXMLLoggerConfigSection(objCustomLoggerSection);
                            break;
                        }

                    }
                }

                objXMLNodeList = objLoggerConfigElement.GetElementsByTagName("VirtualSite");
                XmlElement VirtualSiteXMLNode = null;
                if (objXMLNodeList.Count > 0)
                    VirtualSiteXMLNode = objXMLNodeList[0] as XmlElement;
                else
                    VirtualSiteXMLNode = objLoggerConfigElement.AppendChild(
                        XMLDocument.CreateElement("VirtualSite")) as XmlElement;
                // Written on every save, even when there is no virtual site, so the element always
                // exists after saving.
                VirtualSiteXMLNode.SetAttribute("Name", m_strVirtualSiteName);
                VirtualSiteXMLNode.SetAttribute("HasVirtualSite", m_blnHasVirtualSite.ToString());

                // With no channels any existing Channels element is removed.
                if (Channels.Count > 0)
                {
                    // The first Channels element below LoggerConfig is reused, or a new one is
                    // created and appended after filling.
                    XmlNodeList objChannelNodeList = objLoggerConfigElement.GetElementsByTagName(XML_CHANNELS_SECTION);
                    XmlElement objChannels = null;

                    bool blnAddChannels = false;
                    if (objChannelNodeList.Count == 0)
                    {
                        objChannels = XMLDocument.CreateElement(XML_CHANNELS_SECTION);
                        blnAddChannels = true;
                    }
                    else
                    {
                        objChannels = (XmlElement)objChannelNodeList.Item(0);
                        // Get the list of child channels
                        XmlNodeList objChannelNodeList2 = objChannels.GetElementsByTagName(XML_CHANNEL_SECTION);
                        // Build a list of saved channels that are no longer configured (e.g. they've been deleted)
                        ArrayList arDeleteList = new ArrayList();
                        // Elements whose id attribute matches no configured channel ID
                        // (case-sensitive, unlike GetChannelConfig) are collected first. They are
                        // removed afterwards because removing them during this loop would change
                        // the live node list being enumerated.
                        foreach (XmlElement elemChannelConfigured in objChannelNodeList2)
                        {
                            string strChannelNameofElem = elemChannelConfigured.GetAttribute("id");
                            bool blnMatchFound = false;
                            foreach (ChannelConfig channelConfig in  Channels)
                            {
                                if (channelConfig.ID.Equals(strChannelNameofElem))
                                {
                                    blnMatchFound = true;
                                    break;
                                }
                            }
                            if (blnMatchFound == false)
                                arDeleteList.Add(elemChannelConfigured);
                        }
                        // Have now built up a delete list so remove them
                        foreach (XmlElement deleteElem in arDeleteList)
                        {
                            objChannels.RemoveChild(deleteElem);
                        }
                    }

                    foreach (ChannelConfig channelConfig in Channels)
                    {
                        // Get the ID from the list of existing channels if it exists (to keep any user info)
                        bool blnNewChannel = false;
                        XmlElement objExistingChannelElement = null;
                        // The list is fetched again for each channel because the removals above
                        // and the appends below change the Channels element.
                        XmlNodeList objChannelNodeList2 = objChannels.GetElementsByTagName(XML_CHANNEL_SECTION);
                        foreach (XmlElement elemChannelConfigured in objChannelNodeList2)
                        {
                            string strChannelNameofElem = elemChannelConfigured.GetAttribute("id");
                            if (channelConfig.ID.Equals(strChannelNameofElem))
                            {
                                objExistingChannelElement = elemChannelConfigured;
                                break;
                            }
                        }

                        if (objExistingChannelElement == null)
                        {
                            objExistingChannelElement = XMLDocument.CreateElement(XML_CHANNEL_SECTION);
                            blnNewChannel = true;
                        }
                     
                        // The non-short-circuit & makes GetXMLData run even for existing elements,
                        // so they are updated in place. Only a new element whose GetXMLData
                        // returned true is appended.
                        if (channelConfig.GetXMLData(objExistingChannelElement) & blnNewChannel)
                            objChannels.AppendChild(objExistingChannelElement);
                    }

                    if (blnAddChannels)
                        objLoggerConfigElement.AppendChild(objChannels);
                }
                else
                {
                    XmlNodeList objOldChannelsList = objLoggerConfigElement.GetElementsByTagName(XML_CHANNELS_SECTION);
                    // With no channels, the first Channels element is removed.
                    if (objOldChannelsList.Count > 0)
                        objOldChannelsList[0].ParentNode.RemoveChild(objOldChannelsList[0]);
                }
                SaveXMLLoggerConfigFinished(objLoggerConfigElement);
            }
            finally
            {
                // Captures the XML before the field is cleared. If the try block threw, the
                // exception still propagates and this string is never returned.
                strReturn = XMLDocument.InnerXml;
                m_objXMLDocument = null;

                Thread.CurrentThread.CurrentCulture = ciOriginal;
              
                Cursor.Current = Cursors.Default;
            }
            return strReturn;
        }

        #endregion

    }
}
