// Stand-in for the CTC PAL RTC autosampler (243 Welnovel.Periphery.Pal), reached by the Panel over TCP
// (port 64500 by default). Every frame is "[PSPBm]" + an XML PSPEnvelope + F1 FF (243 PalPspCommands).
// It answers the resource open (PspResource) with PspResourceResponse Result = a client id, and each
// PspMethod by its Name as the plugin reads the PspMethodResponse: IsSystemReady, HasScript, HasMethod
// and the method/script commands -> Result "True"; QueryModules -> one liquid tool module; StartBatchRun
// -> Result BatchId with the JobIds; GetJobInfo -> Result HasCompleted="True"; GetStatusMessage ->
// Result "Idle" (or "Running" while a batch runs); AbortRun ends the batch. Other frames get no answer.
// Start: Welnovel.Periphery.Pal.Device.exe [/ip=127.0.0.1] [/port=64500]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Welnovel.Periphery.Pal.Device
{
    public class PalRtcSystem : IDisposable
    {
        private static readonly byte[] Tail = { 0xF1, 0xFF };
        private readonly TcpListener _listener;
        private bool _batchRunning;
        private int _jobs;

        /// <summary>Names of the PspMethod frames received, in order ("Open" for a resource open).</summary>
        public readonly List<string> Received = new List<string>();

        public PalRtcSystem(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public static int Main(string[] args)
        {
            var ip = args.Where(a => a.StartsWith("/ip=")).Select(a => a.Substring(4)).FirstOrDefault() ?? "127.0.0.1";
            var port = args.Where(a => a.StartsWith("/port=")).Select(a => int.Parse(a.Substring(6))).FirstOrDefault();
            using (var system = new PalRtcSystem(IPAddress.Parse(ip), port == 0 ? 64500 : port))
            {
                Console.WriteLine("PAL RTC stand-in on {0}:{1}", ip, system.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var frame = new List<byte>();
                var buffer = new byte[4096];
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (var i = 0; i < read; i++)
                        {
                            frame.Add(buffer[i]);
                            if (frame.Count < 9 || frame[frame.Count - 2] != Tail[0] || frame[frame.Count - 1] != Tail[1])
                                continue;
                            var reply = Answer(Encoding.UTF8.GetString(frame.ToArray(), 7, frame.Count - 9));
                            frame.Clear();
                            if (reply == null) continue;
                            var bytes = Encoding.UTF8.GetBytes("[PSPBm]" + reply).Concat(Tail).ToArray();
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (System.IO.IOException) { }
            }
        }

        private string Answer(string body)
        {
            var envelope = XElement.Parse(body);
            if (envelope.Element("PspResource") != null)
            {
                lock (Received) Received.Add("Open");
                return Envelope(new XElement("PspResourceResponse", new XAttribute("Result", "client-1")));
            }
            var method = envelope.Element("PspMethod");
            if (method == null) return null;
            var name = (string)method.Attribute("Name");
            lock (Received) Received.Add(name);
            XElement result;
            switch (name)
            {
                case "QueryModules":
                    result = new XElement("Result", new XElement("Module", new XAttribute("xNS", "Pal"),
                        new XAttribute("Type", "LiquidTool"), new XAttribute("Name", "LiquidTool1"), new XAttribute("Reference", "1")));
                    break;
                case "StartBatchRun":
                    _batchRunning = true;
                    var jobIds = new XElement("JobIds");
                    foreach (var job in method.Descendants("Job"))
                        jobIds.Add(new XElement("String", "job-" + ++_jobs));
                    result = new XElement("Result", new XAttribute("BatchId", "batch-1"), jobIds);
                    break;
                case "GetJobInfo":
                    _batchRunning = false;
                    result = new XElement("Result", new XAttribute("HasCompleted", "True"), "Completed");
                    break;
                case "GetStatusMessage":
                    result = new XElement("Result", _batchRunning ? "Running" : "Idle");
                    break;
                case "AbortRun":
                    _batchRunning = false;
                    result = new XElement("Result", "True");
                    break;
                default:
                    result = new XElement("Result", "True");
                    break;
            }
            return Envelope(new XElement("PspMethodResponse", new XAttribute("Name", name), result));
        }

        private static string Envelope(XElement content)
        {
            return new XDocument(new XElement("PSPEnvelope", content)).ToString();
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
