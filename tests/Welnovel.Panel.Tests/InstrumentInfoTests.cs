using System.IO;
using System.Xml.Serialization;
using Info = Welnovel.Panel.InstrumentInfo.InstrumentInfo;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class InstrumentInfoTests
    {
        [Fact]
        public void InfoComesBackFromItsXmlAndBadTextGivesAnEmptyInfo()
        {
            // The text comes from XmlSerializer, so FromString is checked against the format the
            // serializer writes.
            var writer = new StringWriter();
            new XmlSerializer(typeof(Info)).Serialize(writer,
                new Info { PluginId = "PM3", SerialNumber = "123", StartChannel = 2, IsSchedulerActive = true });

            var info = Info.FromString(writer.ToString());
            Assert.Equal("PM3", info.PluginId);
            Assert.Equal("123", info.SerialNumber);
            Assert.Equal(2, info.StartChannel);
            Assert.True(info.IsSchedulerActive);

            // Unparseable text gives a default info rather than an exception, with PluginId null.
            Assert.Null(Info.FromString("<not xml").PluginId);
        }
    }
}
