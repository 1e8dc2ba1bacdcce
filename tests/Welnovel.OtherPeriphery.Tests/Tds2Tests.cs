using System.IO;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.TDS2;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    public class Tds2Tests
    {
        private static byte[] Frame(string deviceId)
        {
            var stream = new MemoryStream();
            new CommandSerializer().WriteCommand(new Command
            {
                Device = new Device { Id = deviceId, Number = 1 },
                Param = new Param { Id = "Version", Type = ParamType.M },
                Data = new Data { Item = "2.0" }
            }, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The direct-connected plugins are found by the Panel's manager by id; TDS2 takes a device
        /// whose first PM3 answer comes from its TDSA device, and no other.
        /// </summary>
        [Fact]
        public void Tds2AndPalAreFoundAndTds2KnowsItsDeviceByTheTdsaAnswer()
        {
            var tds = PeripheralPluginManager.Instance[TdsPlugin.ID];
            Assert.IsType<TdsPlugin>(tds);
            Assert.IsType<Welnovel.Periphery.PalRtc.Plugin>(PeripheralPluginManager.Instance["Welnovel.Periphery.Pal"]);

            Assert.True(tds.CheckSupport(Frame("TDSA")));
            Assert.False(tds.CheckSupport(Frame("PM3")));
        }
    }
}
