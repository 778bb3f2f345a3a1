/*
 * Keeps application settings as attributes on elements under one section element of an XML file in
 * the user's local application data folder. The constructor resolves that path, either seeding it
 * from a copy beside the program or moving in a file named after a given folder. It then loads the
 * document or creates the section root. Readers look up //Section/sub by XPath and fall back to a
 * default; each setter creates missing elements, replaces the attribute and rewrites the whole
 * file. One static reader-writer lock serialises loads and saves across instances, and static
 * helpers DES-encrypt strings to Base64 with a fixed key and IV.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

using DalleRex.CommonLib;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets an instance be used from another application domain
	/// through a proxy.
	/// </summary>
	public class ConfigFile : System.MarshalByRefObject
	{
		public string FileName
		{
			get { return m_FilePath; }
		}
		/// <summary>
		/// Its NumberFormat is used both to write and to read doubles, so values written by
		/// SetDouble parse back in GetDouble.
		/// </summary>
		private DalleRex.CommonLib.LanguageConversion lc = new DalleRex.CommonLib.LanguageConversion();

		/// <summary>
		/// Empty until the constructor finishes resolving the path; after that it names the
		/// per-user settings file that Load and Save use.
		/// </summary>
		private readonly string m_FilePath = "";
		/// <summary>
		/// When true, the default copy is looked for beside the executing assembly, the user folder
		/// is named after that assembly, and SetXMLElement refuses changes.
		/// </summary>
		private readonly bool m_bStoreConfigForAssembly = false;
		protected readonly XmlDocument m_objXMLDocument = new XmlDocument();
		/// <summary>
		/// The section element that every setting lives under; it is set once in the constructor,
		/// either found in the loaded file or newly created.
		/// </summary>
		protected readonly XmlElement m_objConfigXmlElement = null;
		private readonly string m_strSectionName = "";
		private const string CONFIG_EXTENSION = ".settings.xml";
		private const string CONFIG_SECTION = "Settings";
		/// <summary>
		/// Static, so all instances in the process share it even when they point at different
		/// files.
		/// </summary>
		private static ReaderWriterLock m_Lock = new ReaderWriterLock();
		/// <summary>
		/// Used only by SetDate; GetDateTime still parses such a value, giving midnight because no
		/// time part follows.
		/// </summary>
		private const string DATE_FORMAT = "yyyy/MM/dd";

		/// <summary>
		/// Shared DES initialisation vector; it must stay the same for Decrypt to read what Encrypt
		/// wrote.
		/// </summary>
		private static byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
		/// <summary>
		/// Must encode to exactly 8 bytes, the DES key size; otherwise every Encrypt and Decrypt
		/// call falls into its catch and returns an empty string.
		/// </summary>
		private static byte[] key = System.Text.Encoding.UTF8.GetBytes("CHANGEME");

		public ConfigFile() : this( false )
		{
		}

		/// <summary>
		/// A given path replaces both the default-copy folder and the per-user folder.
		/// </summary>
		public ConfigFile(String a_strPath) : this(false, CONFIG_EXTENSION, CONFIG_SECTION, Application.ProductName, a_strPath)
		{
		}

        public ConfigFile(bool bStoreConfigForAssembly) : this(bStoreConfigForAssembly, CONFIG_EXTENSION, CONFIG_SECTION, Application.ProductName, "")
        {
        }

        /// <summary>
		/// constructor that creates a ConfigFile object using the given extension, section and
		/// application name
		/// </summary>
		protected ConfigFile( string strExtension, string strSection, string strAppName ) : this( false, strExtension, strSection,  strAppName, "" )
		{
		}

		public ConfigFile( bool bStoreConfigForAssembly, string strExtension, string strSection, string strAppName, string a_strPath )
		{
			string strComputerApplicationDataPath = "" ;
			m_strSectionName = strSection ;

            m_bStoreConfigForAssembly = bStoreConfigForAssembly ;

			strComputerApplicationDataPath = a_strPath ;
			if ( String.IsNullOrEmpty(strComputerApplicationDataPath) )
				strComputerApplicationDataPath = System.IO.Path.GetDirectoryName( bStoreConfigForAssembly ? Assembly.GetExecutingAssembly().Location: Application.ExecutablePath );

			string strFileName = strAppName + strExtension;

			// App specific user settings folder
			string strUserApplicationDataPath = bStoreConfigForAssembly ? 
				System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.LocalApplicationData ), Assembly.GetExecutingAssembly().GetName().Name) : 
				System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.LocalApplicationData ), Assembly.GetEntryAssembly().GetName().Name);


			// Example: for product name App and no path, the default copy is <program
			// folder>\App.settings.xml and the working file is <local app data>\<entry assembly
			// name>\App.settings.xml.
			strComputerApplicationDataPath = System.IO.Path.Combine( strComputerApplicationDataPath, strFileName ) ;
			// When a path is given, both variables name the same file, so the seeding step below
			// has nothing to copy.
			strUserApplicationDataPath = System.IO.Path.Combine( String.IsNullOrEmpty(a_strPath) ? strUserApplicationDataPath : a_strPath, strFileName ) ;


            // Seeds the user copy once from the default beside the program and never overwrites an
            // existing user file here. Any failure while creating folders, copying or deleting is
            // swallowed, and construction continues with whatever the working path holds.
            try
            {
                // Only if exists in Exe location
                if (File.Exists(strComputerApplicationDataPath))
                {
                    // If file does not exist in user folder, copy folder from exe location
                    if (!File.Exists(strUserApplicationDataPath))
                    {
                        if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(strUserApplicationDataPath)) == false)
                            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(strUserApplicationDataPath));

                        // Just copy a default settings value from Assemby(Exe) Location(in CommonApplicationData)
                        File.Copy(strComputerApplicationDataPath, strUserApplicationDataPath);
                    }
                }

                if ( !String.IsNullOrEmpty(a_strPath) )
                {
                    // m_FilePath is still empty at this point, so the candidate is the folder path
                    // with the extension appended; for example, folder X gives X.settings.xml.
                    string strTempFileName = System.IO.Path.Combine( !String.IsNullOrEmpty(a_strPath) ? 
                        a_strPath : System.IO.Path.GetFileNameWithoutExtension( Assembly.GetEntryAssembly().Location ),
                        m_FilePath ) + strExtension;

                    if ( File.Exists( strTempFileName ) )
                    {
                        // Just copy a default settings value from Assemby(Exe) Location(in CommonApplicationData)
                        if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(strUserApplicationDataPath)) == false)
                            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(strUserApplicationDataPath));
                        
						// Overwrites the working file and then deletes the source, so this move
						// happens only once.
						File.Copy( strTempFileName, strUserApplicationDataPath, true ) ;

                        // Remove old file
                        File.Delete( strTempFileName );
                    }
                }
            }
            catch(Exception)
            {
            }

			// All later loads and saves use this per-user path.
			m_FilePath = strUserApplicationDataPath ;

			m_objXMLDocument = new XmlDocument();
			// A missing file, or one that raises XmlException, gives false, and a fresh section
			// root then becomes the document element.
			if( Load() )
			{
				m_objConfigXmlElement = m_objXMLDocument.SelectSingleNode(String.Format("//{0}", strSection)) as XmlElement;
				// A loaded file that lacks the section gets one appended under its document
				// element.
				if ( m_objConfigXmlElement == null ) 
					m_objConfigXmlElement = m_objXMLDocument.DocumentElement.AppendChild(m_objXMLDocument.CreateElement(strSection)) as XmlElement; 
			}
			else
			{
				AddRootNode(ref m_objConfigXmlElement, strSection);
			}
			// ASSIGNING APPLICATION NAME
			XmlAttribute node;
			node = m_objXMLDocument.CreateAttribute("application");
			node.Value = strAppName;
			// Append replaces any attribute of the same name, so these two attributes are
			// refreshed on each construction; they reach disk only with the next save.
			m_objConfigXmlElement.Attributes.Append(node);
			// ASSIGNING APPLICATION VERSION
			node = m_objXMLDocument.CreateAttribute("version");
			node.Value = Application.ProductVersion;
			m_objConfigXmlElement.Attributes.Append(node);
		}

		/// <param name="objConfigXmlElement">Body of the settings file</param>
		/// <param name="strSection">Settings</param>
		private void AddRootNode(ref XmlElement objConfigXmlElement, string strSection)
		{
			// Called only when nothing was loaded, so the new element becomes the document's
			// single root.
			objConfigXmlElement = m_objXMLDocument.CreateElement(strSection);
			m_objXMLDocument.AppendChild(objConfigXmlElement);       
		}

		private void Save()
		{
			string strErrorMessage = string.Empty;

			try
			{
				// Waits up to 10 seconds for the shared lock.
				m_Lock.AcquireWriterLock(10000);
				// create any directories that do not exist
				if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(m_FilePath)) == false)
					Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_FilePath));
				m_objXMLDocument.Save(m_FilePath);
			}
			catch(Exception objException)
			{
				ApplicationLog.Instance.Error(objException);
				strErrorMessage = objException.Message;
			}
			finally
			{
				m_Lock.ReleaseWriterLock();
				// The error message is shown only after the lock is released, so the dialog never
				// blocks other instances' loads and saves.
				if (!string.IsNullOrEmpty(strErrorMessage))
					ModelessMessageBox.Show(strErrorMessage);
			}
		}

		private bool Load()
		{
			bool bLoaded = false;

			try
			{
				m_Lock.AcquireReaderLock(10000);
				if( File.Exists(m_FilePath) )
				{
					// Only XmlException is caught; other load errors propagate after the lock is
					// released in finally.
					m_objXMLDocument.Load(m_FilePath);
					bLoaded = true;
				}
			}
			catch(System.Xml.XmlException)
			{
				bLoaded = false;
			}
			finally
			{
				m_Lock.ReleaseReaderLock();
			}
			return bLoaded;
		}

		public static string UserApplicationData
		{
			get
			{
				string strPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), Assembly.GetEntryAssembly().GetName().Name);
				// Each read of these three properties creates the folder if it is missing, so
				// callers can write into the result directly.
				if ( false == Directory.Exists( strPath ) ) Directory.CreateDirectory( strPath ) ;

				return strPath;
			}
		}

		public static string RoamingUserApplicationData
		{
			get
			{
				string strPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), Assembly.GetEntryAssembly().GetName().Name);
				if ( false == Directory.Exists( strPath ) ) Directory.CreateDirectory( strPath );

				return strPath;
			}
		}

		public static string CommonApplicationData
		{
			get
			{
				string strPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), Assembly.GetEntryAssembly().GetName().Name);
				if ( false == Directory.Exists( strPath ) ) Directory.CreateDirectory( strPath );

				return strPath;
			}
		}

		public static string Encrypt(string strText)
		{
			try
			{
				if(strText == null) return string.Empty;
				if(string.Empty == strText) return strText;

				byte[] byInput = Encoding.UTF8.GetBytes(strText);
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				MemoryStream mStream = new MemoryStream();
				// Uses the provider's default CBC mode with PKCS7 padding; the ciphertext is
				// Base64-encoded so it fits in an XML attribute.
				CryptoStream cStream = new CryptoStream(mStream, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
				cStream.Write(byInput, 0, byInput.Length);
				cStream.FlushFinalBlock();
				return Convert.ToBase64String(mStream.ToArray());
			}
			catch
			{}

			// Any failure yields an empty string rather than an exception.
			return "";
		}

		public static string Decrypt(string strText)
		{
			try
			{
				if(strText == null) return string.Empty;
				if(string.Empty == strText) return strText;

				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				// Input that is not Base64, or was not produced with the same key and IV, throws
				// inside the try and returns an empty string.
				byte[] byInput = Convert.FromBase64String(strText);
				MemoryStream mStream = new MemoryStream();
				CryptoStream cStream = new CryptoStream(mStream, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);
				cStream.Write(byInput, 0, byInput.Length);
				cStream.FlushFinalBlock();
				Encoding encoding = Encoding.UTF8;
				return encoding.GetString(mStream.ToArray());
			}
			catch
			{}

			return "";
		}

		public XmlDocument GetXmlDocument()
		{
			XmlElement objXmlElement;
			return GetXmlDocument( string.Empty, out objXmlElement );
		}

		public XmlDocument GetXmlDocument( string strSection, out XmlElement objXmlElement )
		{
			// With an empty section the path is //Settings, and the section root itself comes back
			// through the out parameter; the out value is null when nothing matches.
			objXmlElement = m_objXMLDocument.SelectSingleNode( 
				string.Format("//{0}{1}", 
				m_strSectionName, (strSection != null && strSection.Length > 0) ? "/" + strSection : "" ) ) as XmlElement;
			return m_objXMLDocument;
		}


		public bool SectionExists( string strSection )
		{
			return GetXMLElement(strSection) != null;
		}

		public bool AttributeExists( string strSection, string strAttributeDescription )
		{
			XmlElement objXmlElement = GetXMLElement(strSection);
			return objXmlElement != null && objXmlElement.HasAttribute(strAttributeDescription);
		}

		public XmlElement CreateElement( string strName )
		{
			// Nodes appended into this document must be created by it, so callers build elements
			// for SetXMLElement here.
			return m_objXMLDocument.CreateElement( strName );
		}

		public XmlAttribute CreateAttribute( string strName )
		{
			return m_objXMLDocument.CreateAttribute( strName );
		}

		public XmlNodeList GetXMLChildNodes()
		{
			return GetXMLChildNodes("");
		}

		public XmlNodeList GetXMLChildNodes( string strSection )
		{
			XmlNodeList objXmlNodeList = null;
			XmlElement objXmlElement = null;

			string strTempSection =	string.Format("//{0}", m_strSectionName);
			if ( strSection != "" ) strTempSection += string.Format( "/{0}", strSection );
			objXmlElement = m_objXMLDocument.SelectSingleNode(strTempSection) as XmlElement;
			if ( objXmlElement != null )
				objXmlNodeList = objXmlElement.ChildNodes;
			return objXmlNodeList;
		}

		public byte GetByte( string strSection, string strAttributeDescription, byte bDefault )
		{
			// Convert parses with the current culture; a stored value that is not a valid number
			// throws instead of returning the default.
			return Convert.ToByte( GetString( strSection, strAttributeDescription, bDefault.ToString() ) );
		}

		public int GetInteger( string strSection, string strAttributeDescription, int iDefault )
		{
			return Convert.ToInt32( GetString( strSection, strAttributeDescription, iDefault.ToString() ) );
		}

		public double GetDouble( string strSection, string strAttributeDescription, double dDefault )
		{
			// The default is formatted with the same number format used to parse it back, so a
			// missing attribute still converts.
			return Convert.ToDouble( GetString( strSection, strAttributeDescription, dDefault.ToString( lc.NumberFormat ) ), lc.NumberFormat);
		}

		public bool GetBoolean( string strSection, string strAttributeDescription, bool bDefault )
		{
			return Convert.ToBoolean( GetString( strSection, strAttributeDescription, bDefault.ToString() ) );
		}

		public DateTime GetDateTime( string strSection, string strAttributeDescription, DateTime dtDefault )
		{
			// Parses by hand: the date part splits on '/', '.' or '-' in year, month, day order,
			// and the optional time part splits on ':' or '.'.
			string strDateTime = GetString( strSection, strAttributeDescription, dtDefault.ToString( "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture ) ).Trim();
			string[] strSplitDateTime = strDateTime.Split( ' ' );
			string[] strSplitDate = strSplitDateTime[0].Split( '/', '.', '-' );
			string[] strSplitTime = strSplitDateTime.Length > 1 ? strSplitDateTime[1].Split( ':', '.' ) : new string[0];

			DateTime dt = new DateTime( int.Parse( strSplitDate[0] ), int.Parse( strSplitDate[1] ), int.Parse( strSplitDate[2] ) ); 
			// A time given as hours and minutes only gets zero seconds; no time part at all gives
			// midnight, as SetDate writes.
			TimeSpan ts = ( strSplitTime.Length > 0 ) ? 
				new TimeSpan( 0, int.Parse( strSplitTime[0] ), int.Parse( strSplitTime[1] ), strSplitTime.Length > 2 ? int.Parse( strSplitTime[2] ) : 0 ) :
				TimeSpan.FromSeconds( 0 );

			return dt.Add( ts );
		}

		public TimeSpan GetTime( string strSection, string strAttributeDescription, TimeSpan tsDefault )
		{
			// SetTime writes TimeSpan.ToString, which TimeSpan.Parse reads back.
			return TimeSpan.Parse ( GetString( strSection, strAttributeDescription, tsDefault.ToString() ).Trim() );
		}


		public string GetString( string strSection, string strAttributeDescription, string strDefault )
		{	
			string strValue = strDefault;

			XmlElement objXmlElement =	GetXMLElement(strSection);
			// A missing element and a missing attribute both give the default; an attribute that
			// exists but is empty returns the empty string.
			if ( objXmlElement != null && objXmlElement.HasAttribute(strAttributeDescription) )
				strValue = objXmlElement.GetAttribute(strAttributeDescription);

			return strValue;
		}

		public void Encrypt(string strSection, string strDescrip, string strValue)
		{
			string strTemp = Encrypt(strValue);
			SetString(strSection, strDescrip, strTemp);
		}

		public string Decrypt(string strSection, string strDescrip, string strDefault)
		{
			string strValue = GetString(strSection, strDescrip, "");
			// An empty stored value and a value that fails to decrypt both fall back to the
			// default.
			if(strValue.Length == 0) return strDefault;

			strValue = Decrypt(strValue);
			if(strValue.Length > 0) return strValue;
			return strDefault;
		}
	
		public XmlElement GetXMLElement( string strSection )
		{
			// The section may contain '/' for nesting; '//' matches the first such path at any
			// depth.
			return m_objXMLDocument.SelectSingleNode(string.Format("//{0}/{1}", m_strSectionName, strSection)) as XmlElement;	
		}

		public void SetByte( string strSection, string strAttributeDescription, byte bValue )
		{
			SetString( strSection, strAttributeDescription, bValue.ToString() );
		}

		public void SetInteger( string strSection, string strAttributeDescription, int iValue )
		{
			SetString( strSection, strAttributeDescription, iValue.ToString() );
		}

		public void SetDouble( string strSection, string strAttributeDescription, double dValue )
		{
			SetString( strSection, strAttributeDescription, dValue.ToString(lc.NumberFormat) );
		}

		public void SetBoolean( string strSection, string strAttributeDescription, bool bValue )
		{
			SetString( strSection, strAttributeDescription, bValue.ToString() );
		}

		public void SetTime( string strSection, string strAttributeDescription, TimeSpan tsValue )
		{
			SetString( strSection, strAttributeDescription, tsValue.ToString() );
		}

		public void SetDate( string strSection, string strAttributeDescription, DateTime dtValue )
		{
			SetString( strSection, strAttributeDescription, dtValue.ToString( DATE_FORMAT, CultureInfo.InvariantCulture ) );
		}

		public void SetDateTime( string strSection, string strAttributeDescription, DateTime dtValue )
		{
			SetString( strSection, strAttributeDescription, dtValue.ToString( "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture ) );
		}

		public void SetString( string strSection, string strAttributeDescription, string strValue )
		{
			SetString( m_strSectionName, strSection, strAttributeDescription, strValue );
		}

		public void SetString( string strRoot, string strSection, string strAttributeDescription, string strValue )
		{		
			XmlElement objXmlElement = m_objXMLDocument.SelectSingleNode(string.Format("//{0}/{1}", strRoot, strSection)) as XmlElement;

			if ( objXmlElement == null )
			{
				// Missing elements are built downward from the document element one step at a
				// time. For example, section Window/Main checks //Settings/Window, then
				// //Settings/Window/Main, and creates whichever is absent.
				XmlElement objXmlParentElement = m_objXMLDocument.DocumentElement;
				string[] strSectionNames = strSection.Split( '/' );
				string strTempSection = string.Format("//{0}", strRoot );

				foreach( string strItem in strSectionNames )
				{
					strTempSection += "/" + strItem;
					objXmlElement = m_objXMLDocument.SelectSingleNode( strTempSection ) as XmlElement;

					// If the document has no root element, nothing is created, the element stays
					// null and nothing is saved.
					if ( objXmlParentElement != null )
					{
						if ( objXmlElement == null )
						{
							objXmlElement = objXmlParentElement.AppendChild(m_objXMLDocument.CreateElement(strItem)) as XmlElement;
						}
						objXmlParentElement = objXmlElement;
					}
				}
			}

			if ( objXmlElement != null )
			{
				XmlAttribute newAtt = m_objXMLDocument.CreateAttribute(strAttributeDescription);
				newAtt.Value = strValue;
				// Append replaces an existing attribute of the same name, so setting a value twice
				// keeps one attribute.
				objXmlElement.Attributes.Append(newAtt);
				// Every setter rewrites the whole file immediately.
				Save();
			}
		}



		public void SetXMLElement( XmlElement objXmlElement )
		{
			if( !m_bStoreConfigForAssembly )
			{
				XmlElement xmlConfigNode = m_objConfigXmlElement.SelectSingleNode( objXmlElement.Name ) as XmlElement;
				// Any child with the same name is removed first, so the section holds one element
				// per name.
				if ( xmlConfigNode != null ) xmlConfigNode = m_objConfigXmlElement.RemoveChild( xmlConfigNode ) as XmlElement;
				if ( objXmlElement != null )
					m_objConfigXmlElement.AppendChild(objXmlElement);
				Save();
			}
			else
				throw new ConfigFileException("Server settings cannot be altered from a client app");
		}

	}
}
