/*
 * Keeps a single, lazily created list of modem activity records that is kept alongside an
 * "Activity" section of a config file named after the current month and year. The private
 * constructor hands that file name to ConfigFile and then loads every existing Log element into
 * the list. Each SaveLog overload ends in the four-argument version. That version appends a Log
 * element carrying Date, Site and Phone attributes and an Information child, writes the section
 * back, adds a matching record to the list and raises LogAdded. DeleteLog empties both the XML
 * section and the list.
 */
using System;
using System.Xml;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using System.Collections.Generic;
using System.Reflection;

namespace DalleRex.CommonData
{
    public class ActivityFile : ConfigFile
    {
        private const string strEXTENSION = ".modem.log.xml";
        private const string strSECTION = "Activity";
        private const string strLog = "Log";
        private static ActivityFile m_Instance;

        public List<ModemActivityLog> ModemLogs
        {
            get { return Logs; }
        }

        #region Singleton Helper
        /// <summary>
        /// The instance is built on first access, and the file name is computed only then. A
        /// process that keeps running past a month boundary therefore keeps using the earlier
        /// month's file.
        /// </summary>
        public static ActivityFile Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ActivityFile();

                return m_Instance;
            }
        }


        #endregion

        DalleRex.CommonLib.LanguageConversion XmlConvert = new DalleRex.CommonLib.LanguageConversion();
        List<ModemActivityLog> Logs = new List<ModemActivityLog>();
        public delegate void LogAddedHandler(object sender, ModemActivityLog log);
        public event LogAddedHandler LogAdded;

        /// <summary>
        /// "MMyyyy" gives the two-digit month followed by the four-digit year, and the extension is
        /// appended after it. Loading runs straight after the base class is set up, so ModemLogs
        /// already holds the stored history once Instance returns.
        /// </summary>
        private ActivityFile()
            : base(
              string.Format("{0}.modem.log.xml", DateTime.Now.ToString("MMyyyy")),
              strSECTION,
              System.Reflection.Assembly.GetCallingAssembly().FullName)
        {
            LoadLog();
        }

        /// <summary>
        /// Every Log element under Activity becomes one ModemActivityLog. The Information child
        /// must exist, and its Type attribute must name an enActivityMessage member; otherwise
        /// indexing or Enum.Parse throws, and nothing here catches it, so the exception leaves the
        /// constructor.
        /// </summary>
        void LoadLog()
        {

            lock (this)
            {
                if (SectionExists(strSECTION))
                {
                    XmlElement Activity = this.GetXMLElement(strSECTION);
                    if (Activity.HasChildNodes)
                    {
                        foreach (XmlElement xmlLog in Activity.GetElementsByTagName(strLog))
                        {
                            // Dates are read with the same XmlConvert.DateTimeFormat that SaveLog
                            // uses to write them, so saved entries parse back.
                            DateTime date = DateTime.Parse(xmlLog.GetAttribute("Date"), XmlConvert.DateTimeFormat);
                            string site = xmlLog.GetAttribute("Site");
                            string phone = xmlLog.GetAttribute("Phone");

                            XmlElement information = (XmlElement)xmlLog.GetElementsByTagName("Information")[0];
                            enActivityMessage infoType = (enActivityMessage)Enum.Parse(typeof(enActivityMessage), information.GetAttribute("Type"));
                            string infoMessage = information.InnerText;

                            var record = new ModemActivityLog(date, site, phone, infoMessage, infoType);
                            Logs.Add(record);
                        }
                    }
                }

            }
        }
        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, string a_strDescription)
        {
            SaveLog(a_strSiteName, a_strPhoneNumber, a_strDescription, enActivityMessage.Normal);
        }

        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, enActivityMessage a_enActivity)
        {
            SaveLog(a_strSiteName, a_strPhoneNumber, "", a_enActivity);
        }
        /// <summary>
        /// The Activity section is created when it is absent, so the first save into a new month's
        /// file works. A single "now" value feeds both the XML attribute and the in-memory record,
        /// so the two always agree. Any exception is passed to ApplicationLog and swallowed, so the
        /// caller gets no failure signal and LogAdded is not raised.
        /// </summary>
        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, string a_strDescription, enActivityMessage a_enActivityMessage)
        {
            try
            {
                lock (m_objConfigXmlElement)
                {
                    if (!base.SectionExists(strSECTION))
                        m_objConfigXmlElement.AppendChild(base.CreateElement(strSECTION));

                    XmlElement objAllLogElement = base.GetXMLElement(strSECTION);
                    XmlNode objXmlNode = base.CreateElement(strLog);
                    XmlElement objLog = objAllLogElement.AppendChild(objXmlNode) as XmlElement;

                    XmlAttribute objAttribute = base.CreateAttribute("Date");
                    DateTime now = DateTime.Now;
                    objAttribute.Value = now.ToString(XmlConvert.DateTimeFormat);
                    objLog.Attributes.Append(objAttribute);

                    objAttribute = base.CreateAttribute("Site");
                    objAttribute.Value = a_strSiteName;
                    objLog.Attributes.Append(objAttribute);

                    objAttribute = base.CreateAttribute("Phone");
                    objAttribute.Value = a_strPhoneNumber;
                    objLog.Attributes.Append(objAttribute);

                    XmlNode objInformationNode = base.CreateElement("Information");
                    XmlElement objInformation = (objLog.AppendChild(objInformationNode) as XmlElement);

                    objAttribute = base.CreateAttribute("Type");
                    objAttribute.Value = a_enActivityMessage.ToString();
                    objInformation.Attributes.Append(objAttribute);

                    objInformation.InnerText = a_strDescription;

                    // The record is added to Logs only after the updated section has been handed
                    // back to ConfigFile. If that step throws, the list and the XML stay in step.
                    base.SetXMLElement(objAllLogElement);

                    ModemActivityLog log = new ModemActivityLog(now, a_strSiteName, a_strPhoneNumber, a_strDescription, a_enActivityMessage);
                    Logs.Add(log);
                    // Handlers run while the lock is still held, and by then the new record is
                    // already in ModemLogs.
                    if (LogAdded != null)
                        LogAdded(this, log);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.Error(ex);
            }


        }
        /// <summary>
        /// The section is created first if needed, so RemoveAll always has an element to clear.
        /// RemoveAll drops every Log child and the section's attributes.
        /// </summary>
        public void DeleteLog()
        {
            if (!base.SectionExists(strSECTION))
                m_objConfigXmlElement.AppendChild(base.CreateElement(strSECTION));

            XmlElement objAllLogElement = base.GetXMLElement(strSECTION);

            objAllLogElement.RemoveAll();

            base.SetXMLElement(objAllLogElement);

            Logs.Clear();
        }
    }
}
