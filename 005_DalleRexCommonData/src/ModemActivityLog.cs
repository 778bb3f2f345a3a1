/*
 * Holds one immutable modem activity record: a time, a site name, a phone number, a description
 * and an activity kind. The single constructor sets them all, and read-only properties expose
 * them.
 */
using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Summary description for ModemActivityLog.
    /// </summary>
    public class ModemActivityLog
    {
        private DateTime m_objDateTime = new DateTime();

        public DateTime Time
        {
            get { return m_objDateTime; }
        }

        public string Description
        {
            get { return m_strDescription; }
        }

        public string SiteName
        {
            get
            {
                return strSiteName;
            }
        }

        public string PhoneNumber
        {
            get
            {
                return strPhone;
            }
        }

        public enActivityMessage Activity
        {
            get
            {
                return enActivity;
            }
        }

        /// <summary>
        /// These initial values never survive, because the only constructor assigns all five
        /// fields, including m_objDateTime.
        /// </summary>
        private String strSiteName = "";
        private String strPhone = "";
        private String m_strDescription = "";
        private enActivityMessage enActivity = enActivityMessage.Normal;

        /// <param name="a_objDateTime"></param>
        /// <param name="a_strName"></param>
        /// <param name="a_strPhone"></param>
        /// <param name="a_strDescription"></param>
        /// <param name="a_enActivity"></param>
        public ModemActivityLog(DateTime a_objDateTime, String a_strName, String a_strPhone, String a_strDescription, enActivityMessage a_enActivity)
        {
            // Arguments are stored as given. Null strings are not replaced by the empty defaults,
            // so the properties can return null.
            m_objDateTime = a_objDateTime;
            strSiteName = a_strName;
            strPhone = a_strPhone;
            m_strDescription = a_strDescription;
            enActivity = a_enActivity;
        }
    }
  
}
