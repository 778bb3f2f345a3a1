/*
 * Logger configuration for SLI loggers that adds a SiteID. The two overrides write and read SiteID
 * as an attribute of the "SLI" custom section, passing "" as the default when reading.
 */
using System.Xml;
using DalleRex.CommonData;

namespace Valmebex.SLI
{
    public class SLILoggerConfig : LoggerConfig
    {
        public string SiteID = "";

        public SLILoggerConfig()
        {
        }
        /// <summary>
        /// Constructor used by the AddSiteFrm so that we can create etc.
        /// </summary>
        public SLILoggerConfig(PWObject objPWObject)
        {

            // Only Site objects are accepted and anything else throws. Only the name is copied
            // across, so SiteID stays empty.
            if (objPWObject.DataObjectType == ObjectType.Site)
            {
                this.SiteName = objPWObject.Name;
            }
            else
                throw new System.Exception("Not a site object");
        }

        public override string GetCustomSectionName()
        {
            return "SLI";
        }

        protected override void SaveXMLLoggerConfigSection(XmlElement objSLIXMLElement)
        {
            objSLIXMLElement.SetAttribute("SiteID", this.SiteID);
        }

        protected override void LoadXMLLoggerConfigSection(XmlElement objSLIXMLElement)
        {
            this.SiteID = GetXMLAttributeString(objSLIXMLElement, "SiteID", "");
        }
    }
}
