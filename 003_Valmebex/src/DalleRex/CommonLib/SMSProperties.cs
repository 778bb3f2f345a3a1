/*
 * Holds the InternetSMS settings. The constructor loads them from a ConfigFile, the properties let
 * callers read and change them in memory, and Save writes them back under the same section and key
 * names. Most field initializers below are handed to the constructor's reads as their third
 * argument. Internet and GSM each combine the stored Connection with an enable switch. The static
 * helpers build a fresh instance on every call, so they reflect whatever the configuration holds
 * at that moment.
 */
using System.Windows.Forms;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for SMSProperties.
	/// </summary>
	public class SMSProperties
	{
		#region SMS Properties
		/// <summary>
		/// Most of these initial values are passed into the matching config read in the constructor
		/// rather than being used directly.
		/// </summary>
		private bool m_bEnableSMS = false;
		private string m_strHostName = "";
		private bool m_bDialUp = false;
		private bool m_bLan = true;
		private bool m_blnClosedProxy = false;
		private bool m_bBypassProxy = false;
		private bool m_bUseAuthentication = false;
		private string m_strUserName = "applications";
		private string m_strPassword = "PASSWORD_PLACEHOLDER";
		private bool m_bSRR = false;
		private bool m_bDBLoggersOnly = false;
		private string m_strProxyUserName = "";
		private string m_strProxyPassword = "";
        private bool m_EnableInternet = false;
        private bool m_EnableModem = false;


        /// <summary>
        /// Transport used for sending. Unknown is only the field's initial value: the constructor
        /// replaces it with the stored name, and gives the literal GSM as the read's fallback.
        /// </summary>
        public enum ConnectionType
        {
            Unknown,
            Internet,
            GSM
        }
        private string m_PhoneNumber = "";        
        private string m_strDialingCode = "";
        private ConnectionType m_Connection = ConnectionType.Unknown;


        public string SelectedDialingCode
        {
            get { return m_strDialingCode; }
            set { m_strDialingCode = value; }
        }

        public bool EnableInternet
        {
            get { return m_EnableInternet; }
            set { m_EnableInternet = value; }
        }

        public bool EnableModem
        {
            get { return m_EnableModem; }
            set { m_EnableModem = value; }
        }

        /// <summary>
        /// True when either the stored Connection is Internet or EnableInternet is set. This is
        /// independent of GSM, so both can be true at once; e.g. Connection GSM with EnableInternet
        /// set makes Internet and GSM both true.
        /// </summary>
        public bool Internet
        {
            get
            { 
                if (m_Connection == ConnectionType.Internet)
                    return true;
                else if (m_EnableInternet)
                    return true;
                else
                    return false;

            }
        }

        /// <summary>
        /// Same rule as Internet for the modem path: the stored Connection being GSM or EnableModem
        /// being set is enough.
        /// </summary>
        public bool GSM
        {
            get { 

                if (m_Connection == ConnectionType.GSM)
                    return true;
                else if (m_EnableModem)
                    return true;
                else
                    return false;
            }
        }

        public bool EnableSMS
		{
			get{return m_bEnableSMS;}
			set{m_bEnableSMS = value;}
		}

		public string PhoneNumber
		{
            get { return m_PhoneNumber; }
            set { m_PhoneNumber = value; }
		}

		public string HostName
		{
			get{return m_strHostName;}
			set{m_strHostName = value;}
		}

		public bool DialUp
		{
			get{return m_bDialUp;}
			set{m_bDialUp = value;}
		}

		public bool LAN
		{
			get{return m_bLan;}
			set{m_bLan = value;}
		}

		public bool ClosedProxy
		{
			get{return m_blnClosedProxy;}
			set{m_blnClosedProxy = value;}
		}

		public bool BypassProxy
		{
			get{return m_bBypassProxy;}
			set{m_bBypassProxy = value;}
		}

		public bool UseAuthentication
		{
			get{return m_bUseAuthentication;}
			set{m_bUseAuthentication = value;}
		}

		public string UserName
		{
			get{return m_strUserName;}
			set{m_strUserName = value;}
		}

		public string Password
		{
			get{return m_strPassword;}
			set{m_strPassword = value;}
		}

		/// <summary>
		/// This and the getters that follow without a backing field return constants, so neither
		/// the configuration nor any setter changes them.
		/// </summary>
		public string ReceiveURI
		{
			get{return "cgi-bin/trx/t.txt";}
		}

		public string SendURI
		{
			get{return "/cgi-bin/sendsms";}
		}
		public bool UseStatusReportRequests
		{
			get{return false;}
		}

		public string TargetURL
		{
			get{return "http://www.smsgateway.example/";}
		}

		public bool UseDialupConnection
		{
			get{return false;}
		}

		public bool SRR
		{
			get{return m_bSRR;}
			set{m_bSRR = value;}
		}

		public ConnectionType Connection
		{
			get{return m_Connection;}
			set{m_Connection = value;}
		}

        public bool DBLoggersOnly
		{
			get{return m_bDBLoggersOnly;}
			set{m_bDBLoggersOnly = value;}
		}

		public string ProxyUserName
		{
			get{return m_strProxyUserName;}
			set{m_strProxyUserName = value;}
		}

		public string ProxyPassword
		{
			get{return m_strProxyPassword;}
			set{m_strProxyPassword = value;}
		}
		#endregion

		#region Construction
		public SMSProperties()
		{
            ConfigFile config = new ConfigFile();
            m_bEnableSMS = config.GetBoolean("InternetSMS", "EnableSMS", m_bEnableSMS);
            // Enum.Parse is case-sensitive here and needs the stored text to be exactly one of the
            // ConnectionType names. Any other string throws, and construction fails.
            m_Connection = (ConnectionType) System.Enum.Parse(typeof(ConnectionType),
                config.GetString("InternetSMS", "Connection", "GSM"));
            m_strHostName = config.GetString("InternetSMS", "HostName", m_strHostName);
			m_bDialUp = config.GetBoolean("InternetSMS", "DialUp", m_bDialUp);
			m_bLan = config.GetBoolean("InternetSMS", "LAN", m_bLan);
			m_blnClosedProxy = config.GetBoolean ("InternetSMS", "ClosedProxy", m_blnClosedProxy);
			m_bBypassProxy = config.GetBoolean ("InternetSMS", "BypassProxy", m_bBypassProxy);
			m_bUseAuthentication = config.GetBoolean ("InternetSMS", "UseAuthentication", m_bUseAuthentication);
			m_strUserName = config.GetString ("InternetSMS", "UserName", m_strUserName);
			// Both passwords go through Decrypt here and Encrypt in Save, while every other
			// setting uses the plain Get and Set calls.
			m_strPassword = config.Decrypt ("InternetSMS", "Password", m_strPassword);
			m_bDBLoggersOnly = config.GetBoolean ("InternetSMS", "DBLoggersOnly", m_bDBLoggersOnly);
			m_strProxyUserName = config.GetString ("InternetSMS", "ProxyUserName", m_strProxyUserName);
			m_strProxyPassword = config.Decrypt( "InternetSMS", "ProxyPassword", m_strProxyPassword);
            // The dialing code sits in its own DialingCode section under the key Country;
            // everything else is in InternetSMS.
            m_strDialingCode = config.GetString("DialingCode", "Country", "");
            m_EnableInternet = config.GetBoolean("InternetSMS", "EnableInternet", false);
            m_EnableModem = config.GetBoolean("InternetSMS", "EnableModem", false);
            m_PhoneNumber = config.GetString("InternetSMS", "PhoneNumber", "");

            // An empty host name, whether stored or defaulted, is replaced by this machine's name.
            // A later Save writes that name back as the stored value.
            if (m_strHostName.Length == 0)
			{
				m_strHostName = SystemInformation.ComputerName;
			}
            
		}

		/// <summary>
		/// Writes each property under the same section and key the constructor reads, plus SRR.
		/// Returns true only if every call completes; any exception is caught and reported only as
		/// false.
		/// </summary>
		public bool Save()
		{
			bool blnSaved = false;
			try
			{
                ConfigFile config = new ConfigFile();
                config.SetBoolean("InternetSMS", "EnableSMS", m_bEnableSMS);
				config.SetString("InternetSMS", "HostName", m_strHostName);
				config.SetBoolean("InternetSMS", "DialUp", m_bDialUp);
				config.SetBoolean("InternetSMS", "LAN", m_bLan);
				config.SetBoolean("InternetSMS", "ClosedProxy", m_blnClosedProxy);
				config.SetBoolean("InternetSMS", "BypassProxy", m_bBypassProxy);
				config.SetBoolean("InternetSMS", "UseAuthentication", m_bUseAuthentication);
				config.SetString("InternetSMS", "UserName", m_strUserName);
				config.Encrypt("InternetSMS", "Password", m_strPassword);
                // Stored as the enum name so that the constructor's Enum.Parse can read it back.
                config.SetString("InternetSMS", "Connection", m_Connection.ToString());
				config.SetBoolean("InternetSMS", "SRR", m_bSRR);
				config.SetBoolean("InternetSMS", "DBLoggersOnly", m_bDBLoggersOnly);
				config.SetString("InternetSMS", "ProxyUserName", m_strProxyUserName);
				config.Encrypt("InternetSMS", "ProxyPassword", m_strProxyPassword);
                config.SetString("DialingCode", "Country", m_strDialingCode);
                config.SetBoolean("InternetSMS", "EnableInternet", m_EnableInternet);
                config.SetBoolean("InternetSMS", "EnableModem", m_EnableModem );
                config.SetString( "InternetSMS", "PhoneNumber", m_PhoneNumber );
                
                blnSaved = true;

			}
			catch
			{

			}
			return blnSaved;
		}
		#endregion

        #region Static Members

        /// <summary>
        /// Returns the current connection type.
        /// </summary>
        /// <returns></returns>
        public static ConnectionType GetCommsType()
        {
            // Each call reloads the configuration through a new instance instead of caching one.
            SMSProperties smsProps = new SMSProperties();

            // Internet is tested first, so when both flags hold the result is Internet; e.g.
            // Connection GSM plus EnableInternet gives Internet. Unknown comes back only when
            // neither Internet nor GSM is true.
            ConnectionType t = ConnectionType.Unknown;
            if (smsProps.Internet)
                t = ConnectionType.Internet;
            else if (smsProps.GSM) 
                t = ConnectionType.GSM; 

            return t;

        }

        

        /// <summary>
        /// Returns true or false SMS is enabled or not.
        /// </summary>
        /// <returns></returns>
        public static bool SMSEnabled()
        {
            // Reads from a freshly loaded instance, so an unsaved change made on another instance
            // is not seen.
            SMSProperties props = new SMSProperties();
            return props.EnableSMS;
        }  
        #endregion

    }

}
