using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
        // 273: the AS3DU-2 thermo aux is tunnelled through the chromatograph, so its frames carry
        // only the CRC (AS3DUDevice.SendData / ChannelDataReceived). Its config frame 01 0E is the
        // plugin's and the connection's device; the commands its compiler emits (vial into the
        // thermostat, needle down, wait for the incubation timer the load started, draw, needle
        // up, vial back) are played through its connection to the sampler stand-in, each step a
        // byte-code frame (03) the status frames confirm, and the sampling waits out the
        // incubation. (AS3DUCompiler needs an AS3DUMethod, whose config subscription uses the WPF
        // PropertyChangedEventManager that Mono does not implement.)
        [Fact]
        public void ThermoAuxIsIdentifiedAndItsVialProgramWaitsForTheIncubation()
        {
            using (var device = new HeadspaceDevice(14, true))
            {
                device.Listen(IPAddress.Loopback, 0);
                using (var client = new TcpClient("127.0.0.1", device.Port) { NoDelay = true })
                {
                    var stream = client.GetStream();
                    byte[] config = null;
                    var connection = new AS3DUConnection(data =>
                    {
                        var frame = Welnovel.Periphery.Connection.Utils.WrapCadrByCrc(data);
                        lock (stream) stream.Write(frame, 0, frame.Length);
                    });
                    new Thread(() =>
                    {
                        var buffer = new byte[4096];
                        int read;
                        try
                        {
                            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                var frame = buffer.Take(read).ToArray();
                                if (frame[0] == 1) config = frame;
                                connection.ConnectionCheckCadr(frame);
                            }
                        }
                        catch (Exception) { }
                    }) { IsBackground = true }.Start();

                    connection.InitRequest();
                    DirectLink.WaitFor(() => connection.Init != null);
                    Assert.True(new Welnovel.Periphery.AS3DU2ThermoAux.Plugin().CheckSupport(config));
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
            }
        }
    }
}
