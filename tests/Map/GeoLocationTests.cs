using System.Xml;
using Valmebex.MicroPhocus.Presentation.Mapping;
using Xunit;

namespace MicroPhocus.Tests.Map
{
    public class GeoLocationTests
    {
        [Fact]
        public void SavedPositionLoadsBackAndZeroCountsAsNotSet()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Map");
            doc.AppendChild(root);
            new GeoLocation(50.894937, -1.068918).Save(doc, root);

            var loaded = new GeoLocation(0, 0);
            loaded.Load(doc, root);

            Assert.Equal("50.894937", root["Latitude"].InnerText);
            Assert.Equal(50.894937, loaded.Latitude);
            Assert.Equal(-1.068918, loaded.Longitude);
            Assert.False(new GeoLocation("0", "12.3", true).IsValid);
            Assert.True(new GeoLocation("0", "12.3", false).IsValid);
        }
    }
}
