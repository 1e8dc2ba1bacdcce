// Stand-in for the TDS2 thermal desorber that Welnovel.Periphery.TDS2 (254) drives over a direct TCP
// connection (port 2019). The Panel's DirectPeripheralManager sends its identification request on
// connect; the TDS2 answers with the bare CommonPM3 command of its TDSA device (TDSA 1 Version), which
// TdsPlugin.CheckSupport recognises (it reads the received bytes as commands, with no C0 ... C1 frame).
// From then on the TDS2 speaks the PM3 protocol: every byte is relayed to and from the PM3 stand-in
// (Welnovel.Pm3.Device), which answers the PM3 driver that the TDS2 plugin runs on the channel.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.CommonPM3;
using Welnovel.Pm3.Device;

namespace Welnovel.Tds2.Device
{
    public class Tds2Device : IDisposable
    {
        private readonly Pm3Device _pm3 = new Pm3Device { SerialNumber = "TDS2-00001" };
        private TcpListener _listener;
        private TcpClient _client;
        private TcpClient _pm3Client;
        private volatile bool _disposed;

        public string Version { get; set; } = "2.0";

        public string SerialNumber => _pm3.SerialNumber;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start(IPAddress address, int port)
        {
            _pm3.Start(IPAddress.Loopback, 0);
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "TDS2 stand-in" }.Start();
        }

        private byte[] Identification()
        {
            var payload = new MemoryStream();
            new CommandSerializer().WriteCommand(new Command
            {
                Device = new Welnovel.Panel.CommonPM3.Device { Id = "TDSA", Number = 1 },
                Param = new Param { Id = "Version", Type = ParamType.Measured },
                Data = new Data { Item = Version }
            }, payload);
            return payload.ToArray();
        }

        private void AcceptLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                _client?.Close();
                _pm3Client?.Close();
                _client = client;
                try
                {
                    var stream = client.GetStream();
                    var buffer = new byte[4096];
                    // The first bytes are the Panel's identification request: they get the TDSA answer.
                    if (stream.Read(buffer, 0, buffer.Length) <= 0) continue;
                    var answer = Identification();
                    stream.Write(answer, 0, answer.Length);
                    _pm3Client = new TcpClient();
                    _pm3Client.Connect(IPAddress.Loopback, _pm3.Port);
                    var pm3Stream = _pm3Client.GetStream();
                    new Thread(() => Relay(pm3Stream, stream)) { IsBackground = true, Name = "TDS2 stand-in PM3" }.Start();
                    Relay(stream, pm3Stream);
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Relay(Stream from, Stream to)
        {
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
                    to.Write(buffer, 0, read);
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _listener?.Stop();
            _client?.Close();
            _pm3Client?.Close();
            _pm3.Dispose();
        }
    }
}
