using System;
using HSError = Welnovel.Periphery.AS3DU.AS3DUError;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.Device;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    /// <summary>
    /// The direct link of Welnovel.Periphery.ASHS as HSDeviceBase.InitHSConnection joins it: HSConnection behind a
    /// PanelConnectionWrapper (C0 ... CRC16 C1) on a TCP socket to the sampler stand-in.
    /// </summary>
    internal sealed class DirectLink : IDisposable
    {
        public readonly HeadspaceDevice Device = new HeadspaceDevice();
        public readonly HSConnection Connection;
        public byte[] FirstReply;
        private readonly TcpClient _client;

        public DirectLink()
        {
            Device.Listen(IPAddress.Loopback, 0);
            _client = new TcpClient("127.0.0.1", Device.Port);
            var stream = _client.GetStream();
            var wrapper = new PanelConnectionWrapper(data => stream.Write(data, 0, data.Length));
            Connection = new HSConnection(wrapper.Send);
            wrapper.OnData += Connection.ConnectionCheckCadr;
            new Thread(() =>
            {
                var buffer = new byte[4096];
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (FirstReply == null) FirstReply = buffer.Take(read).ToArray();
                        wrapper.Recive(buffer, read);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary> The payloads the stand-in received that start with this command byte. </summary>
        public int Count(byte command)
        {
            lock (Device.Received) return Device.Received.Count(a => a[0] == command);
        }

        public static void WaitFor(Func<bool> condition, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.ElapsedMilliseconds < ms) Thread.Sleep(20);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Connection.Dispose();
            _client.Close();
            Device.Dispose();
        }
    }

    [Collection("HeadspaceLink")]
    public class HeadspaceProtocolTests
    {
        // Plugin + HSConnection: the config request (01) is answered with the config frame
        // 01 09 ..., which the direct plugin recognises and the connection takes as the device.
        [Fact]
        public void ConfigRequestIdentifiesTheSamplerAndReadsItsConfiguration()
        {
            using (var link = new DirectLink())
            {
                link.Connection.InitRequest();
                DirectLink.WaitFor(() => link.Connection.Init != null);

                Assert.True(new Plugin().CheckSupport(link.FirstReply));
                Assert.True(link.Connection.IsCorrectDevice);
                Assert.Equal(12, link.Connection.Init.ThermostatPositionNum);
                Assert.Equal(2.5, link.Connection.Init.SyringeVolume);
                Assert.True(link.Connection.Init.ThermostabilizedTray);
                Assert.Equal("v 1.2.3", link.Connection.Init.VersionStr());
            }
        }

        // The preheat program (HSHiCompiler.CompilePreTemp) played through the connection: each
        // step goes out as 03 + byte code with the next state number, and the player moves on only
        // when a status frame reports that state with the busy bit cleared.
        [Fact]
        public void PreheatProgramIsPlayedStepByStepOnTheStatusFrames()
        {
            using (var link = new DirectLink())
            {
                var config = new HSConfig { ThermostatTemp = 120, SyringeTemp = 130 };
                var program = new HSHiCompiler<IHSVial>(12).CompilePreTemp(config, false);
                var player = new Player();
                link.Connection.Start(player);
                player.Init(link.Connection.Send, link.Connection.IsFree);
                player.Enqueue(program, true);
                player.Play();
                DirectLink.WaitFor(() => player.State == PlayerState.Done);

                Assert.True(link.Count(3) >= 2);
                Assert.Equal(link.Connection.State, link.Device.State);
                Assert.False(link.Connection.IsBusy);
                Assert.Equal(HSError.NoError, link.Connection.Error);
            }
        }

        // A blocking error in the status frame (1..0x7F) is reported by the connection and reset
        // at once with 02; a code with the high bit set does not block.
        [Fact]
        public void BlockingErrorIsResetAndNonBlockingErrorIsNot()
        {
            using (var link = new DirectLink())
            {
                link.Device.Error = 0x80 | (byte)HSError.ErrShaker;
                link.Device.SendState();
                DirectLink.WaitFor(() => link.Connection.Error == HSError.ErrShaker);
                Assert.False(link.Connection.IsBlockingError);
                Assert.Equal(0, link.Count(2));

                link.Device.Error = (byte)HSError.ErrTermUp;
                link.Device.SendState();
                DirectLink.WaitFor(() => link.Count(2) > 0);
                DirectLink.WaitFor(() => link.Connection.Error == HSError.NoError);
            }
        }
    }
}
