using System.Xml.Serialization;

namespace Valmebex.Utilities.Serialization
{
    /// <summary>
    /// Holds a key value pair of strings. 
    /// </summary>
    public class SettingsItem
    {
        private string m_Key;
        private string m_Value;
        /// <summary>
        /// The key of the settings pair.
        /// </summary>
        [XmlAttribute("Key")]
        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        /// <summary>
        /// The value of the settings pair
        /// </summary>
        [XmlAttribute("Value")]
        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>
        /// Blank constructor. For compatibility with serialization.
        /// </summary>
        public SettingsItem()
        {
        }

        public override string ToString()
        {
              return string.Format("{0}, {1}", m_Key, m_Value);
        }

        /// <summary>
        /// Creates a key pair of strings based on the two passed strings.
        /// </summary>
        /// <param name="a_Key">the key</param>
        /// <param name="a_Value">the value</param>
        public SettingsItem(string a_Key, string a_Value)
        {
            m_Key =  a_Key;
            m_Value = a_Value;
        }


    }
}
