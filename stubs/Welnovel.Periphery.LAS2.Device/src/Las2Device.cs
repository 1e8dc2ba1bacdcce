// Stand-in for the LAS2 liquid autosampler (the device Welnovel.Periphery.LAS2 reaches at 10.10.10.150:4242).
// It listens on loopback and takes the frames of the LAS data manager (DataProcessing: A5, length
// high/low, data, low byte of the data sum). On connecting it reports its type (initialization frame,
// DeviceType 1 = LAS) and answers as the plugin's code reads the replies:
//   00 ping, 02 configuration, 04 command, 05 calibration  -> status frame
//   01 initialization request                              -> initialization frame 01 <type> <soft> <board>
//   03 method (compiled byte code)                         -> every SetState (Mov Ax,state; SetState) of the
//                                                             code is reported busy and accepted, then idle
//   06 diagnostics start (the tests asked for)             -> diagnostics result frame 06: each test asked for
//                                                             passes unless its part is in Faults, a test not
//                                                             asked for is not passed; the common result is
//                                                             passed when some test ran and all of them passed
//   07 test (service mode, motor, valve, light)            -> service frame 07 (sensors)
// Status frames 10 <flags: bit 0 busy, bit 1 method accepted> <state> <error> <syringe cycles> <tap cycles>
// also go out every second (the plugin resets the link after 20 s of silence). It moves nothing and keeps
// no time: a method step is done in a few tens of milliseconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2.Device
{
    public class Las2Device : IDisposable
    {
        // ModernCompiler byte code: Mov Ax, int32 (01 00 xx xx xx xx) then SetState (D0).
        private const byte OpMov = 0x01;
        private const byte RegAx = 0x00;
        private const byte OpSetState = 0xD0;

        private readonly DataProcessing _frames = new DataProcessing();
        private readonly object _lock = new object();
        private readonly List<byte> _input = new List<byte>();
        private TcpListener _listener;
        private Stream _stream;
        private Timer _timer;
        private volatile bool _disposed;

        public Las2Device(int deviceType = 1)
        {
            DeviceType = deviceType;
        }

        /// <summary> Type reported at initialisation: 1 is the LAS. </summary>
        public int DeviceType { get; }

        public byte State { get; private set; }

        public bool Busy { get; private set; }

        /// <summary> Error code of the status frame (1..49 stop the plugin's method). </summary>
        public byte Error { get; set; }

        public uint SyringeCycles { get; private set; }

        /// <summary> Parts whose diagnostic test fails, named as the diagnostics frame names the test without
        /// "Test" (DevicePlusFiveVolts, XAxi, YAxi, ThickIdleMove, ThinIdleMove, TouchSensor, TapPosition...). </summary>
        public HashSet<string> Faults { get; } = new HashSet<string>();

        /// <summary> Data of every frame received (frame id first), for the log. </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary> Listens on address:port (0 takes a free port). </summary>
        public void Listen(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "LAS2 stand-in" }.Start();
            _timer = new Timer(_ => SendStatus(0), null, 1000, 1000);
        }

        private void AcceptLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                _stream = client.GetStream();
                Send(DataProcessing.InitializationFrameId, new LASInitialization { DeviceType = DeviceType, DeviceSoftVersion = 2, DeviceBoardVersion = 1 });
                ReadLoop(client);
            }
        }

        private void ReadLoop(TcpClient client)
        {
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    _input.AddRange(buffer.Take(read));
                    byte[] data;
                    while ((data = NextFrame()) != null)
                        OnFrame(data);
                }
            }
            catch (Exception)
            {
            }
            _stream = null;
            client.Close();
        }

        /// <summary> The data of the next whole frame in the input, or null; bytes before a frame start and frames with a wrong sum are dropped. </summary>
        private byte[] NextFrame()
        {
            while (true)
            {
                var start = _input.IndexOf(DataProcessing.FrameStart);
                if (start < 0)
                {
                    _input.Clear();
                    return null;
                }
                _input.RemoveRange(0, start);
                if (_input.Count < 4)
                    return null;
                var length = _input[1] << 8 | _input[2];
                if (_input.Count < length + 4)
                    return null;
                var data = _input.GetRange(3, length).ToArray();
                var sum = _input[length + 3];
                if (length == 0 || (byte)data.Sum(b => b) != sum)
                {
                    _input.RemoveAt(0);
                    continue;
                }
                _input.RemoveRange(0, length + 4);
                return data;
            }
        }

        private void OnFrame(byte[] data)
        {
            lock (Received)
                Received.Add(data);
            switch (data[0])
            {
                case DataProcessing.InitializationFrameId:
                    Send(DataProcessing.InitializationFrameId, new LASInitialization { DeviceType = DeviceType, DeviceSoftVersion = 2, DeviceBoardVersion = 1 });
                    break;
                case DataProcessing.MethodFrameId:
                    var states = States(data).ToArray();
                    new Thread(() => Run(states)) { IsBackground = true }.Start();
                    break;
                case DataProcessing.DiagnosticsFrameId:
                    Send(DataProcessing.DiagnosticsFrameId, Diagnose(data));
                    break;
                case DataProcessing.TestFrameId:
                    Send(DataProcessing.TestFrameId, new LASService());
                    break;
                default:
                    SendStatus(0);
                    break;
            }
        }

        /// <summary> Runs the tests the frame asks for (AutoSamplerStartDiagnostics) and gives their results. </summary>
        private LASDiagnosticsResult Diagnose(byte[] data)
        {
            var asked = new LASDiagnostics();
            using (var stream = new MemoryStream(data, 1, data.Length - 1))
                asked.Serialize(new ReadWrapper(stream));
            var result = new LASDiagnosticsResult();
            var ran = 0;
            foreach (var test in typeof(LASDiagnostics).GetProperties().Where(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(asked)))
            {
                ran++;
                var passed = !Faults.Contains(test.Name.Substring(0, test.Name.Length - "Test".Length));
                typeof(LASDiagnosticsResult).GetProperty(test.Name + "Result")?.SetValue(result, passed);
                if (!passed) ran = int.MinValue;
            }
            result.DeviceCommonTestResult = ran > 0;
            return result;
        }

        /// <summary> The states the byte code sets, in order. </summary>
        private static IEnumerable<byte> States(byte[] data)
        {
            for (var i = 1; i + 6 < data.Length; i++)
            {
                if (data[i] == OpMov && data[i + 1] == RegAx && data[i + 6] == OpSetState)
                    yield return (byte)BitConverter.ToInt32(data, i + 2);
            }
        }

        private void Run(byte[] states)
        {
            lock (_lock)
            {
                foreach (var state in states)
                {
                    State = state;
                    Busy = true;
                    SendStatus(0x02);
                    Thread.Sleep(20);
                }
                Busy = false;
                SyringeCycles++;
                SendStatus(0x02);
            }
        }

        /// <summary> Status frame; flag 0x02 marks the answer to a method frame. </summary>
        public void SendStatus(byte flags)
        {
            using (var data = new MemoryStream())
            {
                data.WriteByte(DataProcessing.StatusFrameId);
                data.WriteByte((byte)(flags | (Busy ? 0x01 : 0)));
                data.WriteByte(State);
                data.WriteByte(Error);
                data.WriteUInt32(SyringeCycles);
                data.WriteUInt32(0);
                Write(_frames.BuildFrame(data.ToArray().ToList()));
            }
        }

        private void Send(byte frameId, IBinarySerializable part)
        {
            using (var data = new MemoryStream())
            {
                data.WriteByte(frameId);
                part.Serialize(new WriteWrapper(data));
                Write(_frames.BuildFrame(data.ToArray().ToList()));
            }
        }

        private void Write(byte[] bytes)
        {
            var stream = _stream;
            if (stream == null || _disposed)
                return;
            try
            {
                lock (stream)
                    stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _timer?.Dispose();
            _listener?.Stop();
            _stream?.Close();
        }
    }
}
