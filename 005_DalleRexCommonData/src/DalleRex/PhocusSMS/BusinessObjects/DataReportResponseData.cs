using System;
using System.Xml.Serialization;

using DalleRex.CommonData;

namespace DalleRex.PhocusSMS.BusinessObjects
{
    /// <summary>
    /// Contains information for each site which has been logged with PhocusSMS
    /// </summary>
    [Serializable]
    public class DataReportResponseData : MultiTransducerResponseData, ISaveableData
    {
        string m_Description = "Data Report";
        [XmlAttributeAttribute()]
        public int FileVersion = 2;

        public string FullDescription
        {
            get
            {
                // Version 1 files build the description from the report date, for example "Data
                // Report 05-03-24"; later versions return the stored text.
                if (FileVersion == 1)
                    return "Data Report " + Site.ReportDateTime.ToString("dd-MM-yy");
                else
                    return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }
        [XmlAttributeAttribute()]
        public string SiteName
        {
            // Stored on the site wrapper, so the parameterless constructor must create m_objSite
            // before the serializer sets this attribute.
            get { return m_objSite.ID; }
            set { m_objSite.ID = value; }
        }
        public Type Type
        {
            get { return this.GetType(); }
        }



        private SiteWrapper m_objSite = null;

        public SiteWrapper Site
        {
            get { return (m_objSite); }
            set { m_objSite = value; }
        }


        /// <summary>
        /// Gets the from the from the serialized
        /// Site.DateReportResults
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                // With no results this returns DateTime(0), meaning 01/01/0001. A null array (the
                // SiteWrapper default) throws here.
                if (Site.DataReportResults.Length == 0)
                {
                    return new DateTime(0);
                }
                else
                {
                    DateTime earliestDate = Site.DataReportResults[0].ReadingDate;
                    foreach (SiteWrapper.DataReportResult drr in Site.DataReportResults)
                    {
                        if (drr.ReadingDate < earliestDate)
                        {
                            earliestDate = drr.ReadingDate;
                        }
                    }
                    return earliestDate;
                }

            }
        }


        /// <summary>
        /// Parameterless constructor required for serialisation purposes
        /// </summary>
        public DataReportResponseData()
        {
            m_objSite = new SiteWrapper();
        }
        public DataReportResponseData(string a_strSiteName, string strLoggerTelephoneNumber, SiteWrapper.DataReportResult[] objDataReportResults, DateTime dtReportDateTime, string strBatteryVoltage, bool bBatteryAlarmed, int iSignalStrength)
        {
            m_objSite = new SiteWrapper(a_strSiteName, strLoggerTelephoneNumber, objDataReportResults, dtReportDateTime, strBatteryVoltage, bBatteryAlarmed, iSignalStrength);
        }

        /// <summary>
        /// This method will add any new reading data to the current DataReportResponseData in the 
        /// File file.
        /// </summary>
        /// <param name="drUpdate"></param>
        public void Update(DataReportResponseData drUpdate)
        {
            System.Collections.ArrayList readings = new System.Collections.ArrayList();
            foreach (SiteWrapper.DataReportResult drr in Site.DataReportResults)
            {
                readings.Add(drr);

            }

            // The name reads backwards: true means "not found yet", and it is reset to true after
            // each incoming reading.
            bool dateAlreadyFound = true;
            foreach (SiteWrapper.DataReportResult drr in drUpdate.Site.DataReportResults)
            {
                // search for same entry 
                foreach (SiteWrapper.DataReportResult drr2 in readings)
                {
                    if (drr2.ReadingDate.Date == drr.ReadingDate.Date)
                    {
                        dateAlreadyFound = false;
                        break;
                    }
                }
                if (dateAlreadyFound)
                {
                    readings.Add(drr);
                }

                dateAlreadyFound = true;
            }

            // sort by date in assending order
            readings.Sort();

            Site.DataReportResults = new SiteWrapper.DataReportResult[readings.Count];
            int i = 0;
            foreach (SiteWrapper.DataReportResult drr in readings)
            {
                Site.DataReportResults[i] = drr;
                i++;
            }

            // The status fields always come from the newer report, even when none of its readings
            // were added.
            Site.ReportDateTime = drUpdate.Site.ReportDateTime;
            Site.BatteryVoltage = drUpdate.Site.BatteryVoltage;
            Site.BatteryAlarmed = drUpdate.Site.BatteryAlarmed;
            Site.SignalStrength = drUpdate.Site.SignalStrength;
        }

        public string GetCNVComment(DateTime date)
        {
            // The first reading on that calendar date is returned; if none match, an empty string
            // is returned.
            foreach (var readResult in Site.DataReportResults)
            {
                if (readResult.ReadingDate.Date == date.Date) 
                    return readResult.Comment;
            }
            return "";
        }

        public void SetCNVComment(DateTime date, string comment)
        {
            foreach (var readResult in Site.DataReportResults)
            {
                // Every reading on that date is updated, not just the first one.
                if (readResult.ReadingDate.Date == date.Date)
                    readResult.Comment = comment;
            }
        }

        public class SiteWrapper
        {
            [XmlAttributeAttribute()]
            public string ID
            {
                get { return m_strSiteName; }
                set { m_strSiteName = value; }
            }

            [XmlAttributeAttribute()]
            public string LoggerTelephoneNumber = "";

            /// <summary>
            /// XmlSerializer writes the site name through the ID property, not through this field.
            /// </summary>
            [NonSerializedAttribute()]
            private string m_strSiteName = "";
            [XmlAttributeAttribute()]
            public DateTime ReportDateTime = new DateTime();
            [XmlAttributeAttribute()]
            public string BatteryVoltage = "";
            [XmlAttributeAttribute()]
            public bool BatteryAlarmed = false;
            [XmlAttributeAttribute()]
            public int SignalStrength = 0;
            [XmlElementAttribute()]
            public DataReportResult[] DataReportResults = null;

            public SiteWrapper()
            {
            }

            public SiteWrapper(string a_strSiteName, string strLoggerTelephoneNumber, DataReportResult[] objDataReportResults, DateTime dtReportDateTime, string strBatteryVoltage, bool bBatteryAlarmed, int iSignalStrength)
            {
                m_strSiteName = a_strSiteName;
                this.LoggerTelephoneNumber = strLoggerTelephoneNumber;
                this.DataReportResults = objDataReportResults;
                this.ReportDateTime = dtReportDateTime;
                this.BatteryVoltage = strBatteryVoltage;
                this.BatteryAlarmed = bBatteryAlarmed;
                this.SignalStrength = iSignalStrength;
            }


            /// <summary>
            /// Class is used to encapsulate all the Site reading data for a particular date 
            /// </summary>
            public class DataReportResult : IComparable
            {
                [XmlAttributeAttribute()]
                public int PK
                {
                    get { return m_PK; }
                    // Set-once: only the first value assigned after -1 is kept. Later sets,
                    // including those made during deserialization, are ignored.
                    set { if (m_PK == -1) { m_PK = value; } } // only allow this to be set once
                }

                /// <summary>
                /// -1 is a special number which will force these values not to be serialized out to the
                /// XML document.  We only want to read out the value, not set it.
                /// It is necessary to read out the value in order to send it back to the server when contacting
                /// the server again by Phocus 2k Lite
                /// </summary>
                private int m_PK = -1;

                [XmlAttributeAttribute()]
                public DateTime ReadingDate = new DateTime();
                [XmlAttributeAttribute()]
                public byte CNV = 0;
                [XmlAttributeAttribute()]
                public byte LCF = 0;
                [XmlAttributeAttribute()]
                public bool Alarmed = false;
                [XmlAttributeAttribute()]
                public string Comment = "";
                /// <summary>
                /// -1 is a special number which will force these values not to be serialized out to the
                /// XML document.  We only want to read out the value, not set it.
                /// It is necessary to read out the value in order to send it back to the server when contacting
                /// the server again by Phocus 2k Lite
                /// </summary>
                private int m_CP = -1;

                [XmlAttributeAttribute()]
                public int CP
                {
                    get { return m_CP; }
                    set { if (m_CP == -1) { m_CP = value; } } // only allow this to be set once
                }
                /// <summary>
                /// -1 is a special number which will force these values not to be serialized out to the
                /// XML document.  We only want to read out the value, not set it.
                /// It is necessary to read out the value in order to send it back to the server when contacting
                /// the server again by Phocus 2k Lite
                /// </summary>
                private int m_MX = -1;

                [XmlAttributeAttribute()]
                public int MX
                {
                    get { return m_MX; }
                    set { if (m_MX == -1) { m_MX = value; } } // only allow this to be set once
                }



                public DataReportResult()
                {
                }
                public DataReportResult(DateTime dtReadingDate, byte bytCNV, byte bytLCF, bool bAlarmed)
                {
                    this.ReadingDate = dtReadingDate;
                    this.CNV = bytCNV;
                    this.LCF = bytLCF;
                    this.Alarmed = bAlarmed;
                }

                public int Compare(object x, object y)
                {
                    // Throws if either argument is not a DataReportResult, because the as-cast
                    // yields null.
                    int returnValue = (x as DataReportResult).ReadingDate.CompareTo((y as DataReportResult).ReadingDate);
                    return returnValue;
                }

                public int CompareTo(object objCompare)
                {
                    int returnValue = ReadingDate.CompareTo((objCompare as DataReportResult).ReadingDate);
                    return returnValue;
                }

            }
        }

    }
}
