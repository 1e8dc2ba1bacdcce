/*
 * Tests the TCP periphery connection against a loopback TcpListener that plays the device. The
 * first test chains the pieces: PeripheryConnection's raw bytes feed PanelConnectionWrapper, which
 * raises OnData with whole checked frames, and DirectConnectionBase sends through the wrapper,
 * which sends through the connection. The second test checks that Close during a read does not
 * make the connection dial the listener again. ReadFrame pulls one C0..C1 frame off the device
 * side of the socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Periphery.Connection;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class PeripheryConnectionTests
    {
        // Welnovel.Periphery.Connection: a directly connected sampler (AS2M24 behind a Moxa NPort) is reached over TCP. The
        // ping goes out as a C0..C1 frame with its CRC; the device's answer, split over two TCP
        // writes, comes back as one checked frame, and a frame with a wrong CRC is dropped.
        [Fact]
        public void PingGoesOutFramedAndTheDevicesSplitAnswerComesBackChecked()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var connection = new PeripheryConnection();
            try
            {
                var wrapper = new PanelConnectionWrapper(connection.Send);
                connection.RawData += (data, count) => wrapper.Recive(data, count);
                var received = new List<byte[]>();
                // OnData may fire on the connection's reading thread, so the list is locked on
                // both sides.
                wrapper.OnData += cadr => { lock (received) received.Add(cadr); };

                connection.BeginConnect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (var device = listener.AcceptTcpClient())
                using (var direct = new DirectConnectionBase(wrapper.Send))
                {
                    Assert.True(SpinWait.SpinUntil(() => connection.IsConnected, 5000));
                    var stream = device.GetStream();
                    stream.ReadTimeout = 5000;

                    direct.SendPing();
                    var ping = ReadFrame(stream);
                    // The first unwrapped byte is the ping command 0x00, and the CRC check runs on
                    // the same unwrapped bytes.
                    Assert.Equal(new byte[] { 0x00 }, Utils.UnWrapC0C1(ping).Take(1).ToArray());
                    Assert.True(Crc.CheckCrc(Utils.UnWrapC0C1(ping)));

                    var bad = Utils.BuildFinalCadr(new byte[] { 0x02, 0x07 });
                    // Flipping one bit of the third byte spoils the CRC of an otherwise
                    // well-formed frame, so the wrapper has to drop it on the CRC check.
                    bad[2] ^= 0x01;
                    var answer = Utils.BuildFinalCadr(new byte[] { 0x01, 0xC0, 0x05 });
                    stream.Write(bad, 0, bad.Length);
                    // The answer is split after its first three bytes, with a pause between the
                    // two writes, so the receiver most likely gets it in two reads and must put it
                    // back together.
                    stream.Write(answer, 0, 3);
                    stream.Flush();
                    Thread.Sleep(100);
                    stream.Write(answer, 3, answer.Length - 3);

                    Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count > 0; }, 5000));
                    // The extra pause gives a wrongly accepted bad frame time to arrive before
                    // Single is checked.
                    Thread.Sleep(100);
                    lock (received)
                    {
                        Assert.Single(received);
                        Assert.Equal(new byte[] { 0x01, 0xC0, 0x05 }, received[0].Take(3).ToArray());
                    }
                }
            }
            finally
            {
                // Closing ends the read, whose error makes the connection retry the address; with
                // the listener gone the retries are refused until the retrying client is closed
                // (Close throws when no client is left).
                listener.Stop();
                connection.Close();
                Thread.Sleep(200);
                try { connection.Close(); } catch (NullReferenceException) { }
            }
        }

        /// <summary>
        /// After connecting and waiting in its read, the connection is closed. Any new connection
        /// attempt would show up as pending on the listener within the half-second wait.
        /// </summary>
        [Fact]
        public void AConnectionClosedDuringItsReadDoesNotConnectAgain()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var connection = new PeripheryConnection();
            try
            {
                connection.BeginConnect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (listener.AcceptTcpClient())
                {
                    Assert.True(SpinWait.SpinUntil(() => connection.IsConnected, 5000));
                    // The 200 ms pause lets the connection enter its read before Close.
                    Thread.Sleep(200);
                    connection.Close();
                    Thread.Sleep(500);
                    Assert.False(listener.Pending());
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Skips bytes before the first 0xC0, then keeps every byte up to and including 0xC1. If
        /// the stream ends first, it returns whatever was gathered, which may be empty. For
        /// example, 05 C0 01 C1 gives C0 01 C1.
        /// </summary>
        private static byte[] ReadFrame(Stream stream)
        {
            var frame = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (frame.Count == 0 && b != 0xC0)
                    continue;
                frame.Add((byte)b);
                if (b == 0xC1)
                    break;
            }
            return frame.ToArray();
        }
    }
}
