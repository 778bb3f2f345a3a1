using System.Xml;

namespace GeneralSettings
{
    /// <summary>
    /// Writes and reads named child elements of an XML document, as GeoLocation saves and loads its
    /// latitude and longitude.
    /// </summary>
    public class XmlHelper
    {
        private readonly XmlDocument m_Doc;

        public XmlHelper(XmlDocument doc)
        {
            m_Doc = doc;
        }

        /// <summary>
        /// Sets the text of the child element of that name, adding the element when it is missing.
        /// </summary>
        public void SaveItem(XmlElement parent, string name, string value)
        {
            XmlElement element = GetElement(parent, name);
            if (element == null)
            {
                element = m_Doc.CreateElement(name);
                parent.AppendChild(element);
            }
            element.InnerText = value;
        }

        /// <summary>
        /// The first child element of that name, or null.
        /// </summary>
        public XmlElement GetElement(XmlElement parent, string name)
        {
            return parent[name];
        }
    }
}
