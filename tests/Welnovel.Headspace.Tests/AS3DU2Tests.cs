using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.AS3DU2;
using Welnovel.Periphery.ASHS.Device;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class AS3DU2Tests
    {
        // Welnovel.Periphery.AS3DU2: the AS3DU-2 speaks the headspace protocol directly (as AS3DUDevice.InitConnection
        // joins it): its config frame 01 0B identifies it, and a step of its sequence (move the
        // cassette to a vial) goes out as byte code with the next state number and is done when the
        // device reports that state idle.
        [Fact]
        public void AS3DU2IsIdentifiedByItsConfigAndPlaysItsSequenceOnTheStatusFrames()
        {
            using (var device = new HeadspaceDevice(11))
            {
                device.Listen(IPAddress.Loopback, 0);
                using (var client = new TcpClient("127.0.0.1", device.Port))
                {
                    var stream = client.GetStream();
                    var wrapper = new PanelConnectionWrapper(data => stream.Write(data, 0, data.Length));
                    var connection = new AS3DUConnection(wrapper.Send, new AS3DUConfig(AS24Config.DefaultSyringes()));
                    wrapper.OnData += connection.ConnectionCheckCadr;
                    new Thread(() =>
                    {
                        var buffer = new byte[4096];
                        int read;
                        try { while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) wrapper.Recive(buffer, read); }
                        catch (Exception) { }
                    }) { IsBackground = true }.Start();

                    connection.AscConfig();
                    DirectLink.WaitFor(() => connection.HardConfig != null);
                    Assert.True(connection.IsCorrectDevice);

                    var player = new Player();
                    connection.Start(player);
                    player.Init(connection.Send, connection.IsFree);
                    player.Enqueue(new SeqObject[] { new ProgramElement(ASCommands.MoveCassete, 5) }, true);
                    player.Play();
                    DirectLink.WaitFor(() => player.State == PlayerState.Done);

                    lock (device.Received) Assert.True(device.Received.Count(a => a[0] == 3) >= 2);
                    Assert.Equal(connection.State, device.State);
                    connection.Dispose();
                }
            }
        }
    }
}
