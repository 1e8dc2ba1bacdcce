using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Pm3.Device;
using Welnovel.Periphery.AS3DU2ThermoAux;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.Device;
using Welnovel.Periphery.SequencePlayer;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    [Collection("HeadspaceLink")]
    public class ThermoAuxTests
    {
        // Welnovel.Periphery.AS3DU2ThermoAux: the AS3DU-2 thermo aux is tunnelled through the chromatograph, so its frames carry
        // only the CRC (AS3DUDevice.SendData / ChannelDataReceived). On the PM3's AUX line it
        // reports its config frame 01 0E by itself, which the plugin recognises (the instrument
        // peripheral manager binds it on such a report); the commands its compiler emits (vial into the
        // thermostat, needle down, wait for the incubation timer the load started, draw, needle
        // up, vial back) are played through its connection to the sampler stand-in, each step a
        // byte-code frame (03) the status frames confirm, and the sampling waits out the
        // incubation. (AS3DUCompiler needs an AS3DUMethod, whose config subscription uses the WPF
        // PropertyChangedEventManager that Mono does not implement.)
        [Fact]
        public void ThermoAuxIsIdentifiedAndItsVialProgramWaitsForTheIncubation()
        {
            using (var pm3 = new Pm3Device())
            using (var device = new HeadspaceDevice(14, true))
            {
                pm3.Start(IPAddress.Loopback, 0, -1, 0);
                var instrument = (IPeripheralSupport)PluginFactory.Panels["PM3"].GetInstrument();
                instrument.Connect(new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = pm3.Port, PluginId = "PM3" }.Serialize());
                try
                {
                    Param port = null;
                    byte[] config = null;
                    instrument.PeripheralDataReceived += (s, p, data) => { if (data[0] == 1 && config == null) { port = p; config = data; } };
                    DirectLink.WaitFor(() => instrument.IsAllParamsLoaded);
                    device.ConnectAux("127.0.0.1", pm3.AuxPort);
                    DirectLink.WaitFor(() => config != null);
                    Assert.True(new Welnovel.Periphery.AS3DU2ThermoAux.Plugin().CheckSupport(config));
                    var channel = new InstrumentPeripheralChannel();
                    channel.Initialize(instrument, port);
                    var connection = new AS3DUConnection(data => channel.SendData(Welnovel.Periphery.Connection.Utils.WrapCadrByCrc(data)));
                    channel.DataReceived += connection.ConnectionCheckCadr;
                    connection.InitRequest();
                    DirectLink.WaitFor(() => connection.Init != null);
                    Assert.True(connection.IsCorrectDevice);

                    var program = new SeqObject[]
                    {
                        new HSElement(null, HSCommand.EnterVial, 5, 0),
                        new HSTimer(null, 2, 2, 0),
                        new HSElement(null, HSCommand.MoveX, 300),
                        new HSElement(null, HSCommand.TimerStart, 2),
                        new HSElement(null, HSCommand.MovePltAsp, 400, 20),
                        new HSElement(null, HSCommand.MoveX, -1),
                        new HSElement(null, HSCommand.ExitVial, 0, 5),
                    };
                    var player = new Player();
                    connection.Start(player);
                    player.Init(connection.Send, connection.IsFree);
                    var sw = Stopwatch.StartNew();
                    player.Enqueue(program, true);
                    player.Play();
                    DirectLink.WaitFor(() => player.State == PlayerState.Done);

                    Assert.True(sw.ElapsedMilliseconds >= 1900);
                    lock (device.Received) Assert.True(device.Received.Count(a => a[0] == 3) >= 6);
                    Assert.Equal(connection.State, device.State);
                    connection.Dispose();
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
