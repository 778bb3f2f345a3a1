/*
 * Checks how GeoLocation saves to and loads from child elements of an XML root. It also checks
 * that comma-decimal text parses under a comma culture, how a zero coordinate affects validity,
 * and that a longitude past 180 wraps. Each test builds its own document with a "Map" root. The
 * culture test puts the thread culture back in a finally block, so later tests keep the original.
 */
using System.Globalization;
using System.Threading;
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
            // Save writes Latitude and Longitude elements under the root, which the assertions
            // below read back.
            new GeoLocation(50.894937, -1.068918).Save(doc, root);

            // Starting from 0,0 means any other value after Load can only have come from the
            // document.
            var loaded = new GeoLocation(0, 0);
            loaded.Load(doc, root);

            Assert.Equal("50.894937", root["Latitude"].InnerText);
            Assert.Equal(50.894937, loaded.Latitude);
            Assert.Equal(-1.068918, loaded.Longitude);
            // With the flag true, a "0" latitude makes the position invalid; the same text with
            // false is accepted.
            Assert.False(new GeoLocation("0", "12.3", true).IsValid);
            Assert.True(new GeoLocation("0", "12.3", false).IsValid);
        }

        [Fact]
        public void CommaDecimalPositionLoadsInACommaCulture()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Map");
            doc.AppendChild(root);
            root.AppendChild(doc.CreateElement("Latitude")).InnerText = "50,894937";
            root.AppendChild(doc.CreateElement("Longitude")).InnerText = "-1,068918";

            var loaded = new GeoLocation(0, 0);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so "50,894937" parses as 50.894937.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                loaded.Load(doc, root);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(50.894937, loaded.Latitude);
            Assert.Equal(-1.068918, loaded.Longitude);
        }

        [Fact]
        public void LongitudePastTheDateLineWrapsToTheWest()
        {
            var location = new GeoLocation { Longitude = 200 };

            // 200 is 20 degrees past 180, so it wraps to 200 - 360 = -160.
            Assert.Equal(-160, location.Longitude);
        }
    }
}
