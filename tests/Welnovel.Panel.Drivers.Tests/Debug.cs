using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Pm3.Device;
using Xunit;
namespace Welnovel.Panel.Drivers.Tests
{
    public class DebugTests
    {
        [Fact]
        public void Dbg()
        {
            File.WriteAllText("/tmp/dbg.txt", "");
            Welnovel.Converter.Logger.EventsLogger.OnError += (s, m) => File.AppendAllText("/tmp/dbg.txt", "ERR " + m + "\n");
            using (var device = new Pm3Device())
            {
                device.Start(IPAddress.Loopback, 0);
                var instrument = (IInstrument2)PluginFactory.Panels["PM3"].GetInstrument();
                instrument.Connect(new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = device.Port, PluginId = "PM3" }.Serialize());
                Thread.Sleep(3000);
                instrument.Start(1);
                ((ITrialSupport)instrument).SendPassword("123");
                Thread.Sleep(2000);
                File.AppendAllText("/tmp/dbg.txt", "RECV " + string.Join(" | ", device.Received.ToArray().Select(c => c.ToString())) + "\n");
                File.AppendAllText("/tmp/dbg.txt", $"connected {instrument.IsConnected} loaded {instrument.IsAllParamsLoaded}\nparams {string.Join(",", instrument.Params.ToArray().Select(p => p.Id.DeviceId + p.Id.DeviceNumber + p.Id.ParamId + "=" + p.Measured + "/" + p.Assigned))}\n");
                instrument.Disconnect();
            }
        }
    }
}
