// Stand-in for the CTC PAL RTC autosampler (Welnovel.Periphery.Pal), reached by the Panel over TCP
// (port 64500 by default). Every frame is "[PSPBm]" + an XML PSPEnvelope + F1 FF (PalPspCommands).
// It answers the resource open (PspResource) with PspResourceResponse Result = a client id, and each
// PspMethod by its Name as the plugin reads the PspMethodResponse, from what it holds:
// - the scripts it has (from /scripts=a,b and those added with AddScript, whose Result is the script's name;
//   a script with no bytes is refused) and the methods made from them (CreateMethodFromScript: an unknown
//   script gets a PspError); HasScript / HasMethod -> "True" or "False";
// - ValidateMethod and SetMethodParameters of an unknown method -> a ValidationMessage / PspError;
// - StartBatchRun: each job's MethodName must be a method it has (else PspError); the jobs then run one
//   after another, JobSeconds each; Result BatchId with the JobIds; GetJobInfo tells HasCompleted by that
//   time (an unknown job gets a PspError); IsSystemReady is "True" only while no batch runs;
//   GetStatusMessage: "Running" while jobs run, "Moving to Home position." for 2 s after the last, then
//   "Idle"; AbortRun ends the batch. QueryModules -> one liquid tool module. Other frames get no answer.
// Start: Welnovel.Periphery.Pal.Device.exe [/ip=127.0.0.1] [/port=64500] [/scripts=name,name]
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
        private readonly Dictionary<string, string> _methods = new Dictionary<string, string>();
        private readonly Dictionary<string, DateTime> _jobEnds = new Dictionary<string, DateTime>();
        private DateTime _batchEnd = DateTime.MinValue;
        private int _jobs;

        /// <summary>Names of the scripts the PAL has.</summary>
        public readonly HashSet<string> Scripts = new HashSet<string>();

        /// <summary>Seconds one job of a batch lasts.</summary>
        public double JobSeconds { get; set; } = 2;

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
                foreach (var script in args.Where(a => a.StartsWith("/scripts=")).SelectMany(a => a.Substring(9).Split(',')).Where(a => a != ""))
                    system.Scripts.Add(script);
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
            var strings = method.Descendants("String").Select(e => e.Value).ToArray();
            var now = DateTime.Now;
            XElement result = null;
            lock (_methods)
            switch (name)
            {
                case "QueryModules":
                    result = new XElement("Result", new XElement("Module", new XAttribute("xNS", "Pal"),
                        new XAttribute("Type", "LiquidTool"), new XAttribute("Name", "LiquidTool1"), new XAttribute("Reference", "1")));
                    break;
                case "IsSystemReady":
                    result = Bool(now >= _batchEnd);
                    break;
                case "HasScript":
                    result = Bool(Scripts.Contains(strings.FirstOrDefault() ?? ""));
                    break;
                case "AddScript":
                    if (strings.Length == 0 || string.IsNullOrEmpty((string)method.Descendants("Bytes").FirstOrDefault()))
                        return Error("The script has no content");
                    Scripts.Add(strings[0]);
                    result = new XElement("Result", strings[0]);
                    break;
                case "HasMethod":
                    result = Bool(_methods.ContainsKey(strings.FirstOrDefault() ?? ""));
                    break;
                case "CreateMethodFromScript":
                    if (strings.Length < 2 || !Scripts.Contains(strings[0]))
                        return Error("Unknown script " + strings.FirstOrDefault());
                    _methods[strings[1]] = strings[0];
                    break;
                case "ValidateMethod":
                    result = new XElement("Result");
                    if (!_methods.ContainsKey(strings.FirstOrDefault() ?? ""))
                        result.Add(new XElement("ValidationMessage", new XAttribute("xNS", "Common"), new XAttribute("Topic", "Method"),
                            new XAttribute("Message", "Unknown method " + strings.FirstOrDefault())));
                    break;
                case "SetMethodParameters":
                    if (!_methods.ContainsKey(strings.FirstOrDefault() ?? ""))
                        return Error("Unknown method " + strings.FirstOrDefault());
                    break;
                case "StartBatchRun":
                    var jobs = method.Descendants("Job").ToArray();
                    var unknown = jobs.Select(j => (string)j.Attribute("MethodName")).FirstOrDefault(m => m == null || !_methods.ContainsKey(m));
                    if (jobs.Length == 0 || unknown != null)
                        return Error("Unknown method " + unknown);
                    if (now < _batchEnd)
                        return Error("A batch is running");
                    var jobIds = new XElement("JobIds");
                    _batchEnd = now;
                    foreach (var job in jobs)
                    {
                        _batchEnd = _batchEnd.AddSeconds(JobSeconds);
                        var id = "job-" + ++_jobs;
                        _jobEnds[id] = _batchEnd;
                        jobIds.Add(new XElement("String", id));
                    }
                    result = new XElement("Result", new XAttribute("BatchId", "batch-" + _jobs), jobIds);
                    break;
                case "GetJobInfo":
                    if (!_jobEnds.TryGetValue(strings.FirstOrDefault() ?? "", out var end))
                        return Error("Unknown job " + strings.FirstOrDefault());
                    result = new XElement("Result", new XAttribute("HasCompleted", now >= end ? "True" : "False"), now >= end ? "Completed" : "Running");
                    break;
                case "GetStatusMessage":
                    result = new XElement("Result", now < _batchEnd ? "Running" : now < _batchEnd.AddSeconds(2) ? "Moving to Home position." : "Idle");
                    break;
                case "AbortRun":
                    if (now < _batchEnd)
                        foreach (var job in _jobEnds.Where(j => j.Value > now).Select(j => j.Key).ToArray())
                            _jobEnds.Remove(job);
                    _batchEnd = DateTime.MinValue;
                    result = Bool(true);
                    break;
                default:
                    return null;
            }
            return Envelope(new XElement("PspMethodResponse", new XAttribute("Name", name), result));
        }

        private static XElement Bool(bool value) => new XElement("Result", value ? "True" : "False");

        private static string Error(string message) => Envelope(new XElement("PspError", new XAttribute("ErrorMessage", message)));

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
