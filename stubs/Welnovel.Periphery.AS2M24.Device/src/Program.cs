// Stand-in for the ДАЖ-28 autosampler (Welnovel.Periphery.AS2M24), reached by the Panel through a
// Moxa NPort in TCP server mode. It listens on loopback and answers the C0 ... C1 frames (CRC16, 7D
// escaping: Utils) as the plugin reads them: to the configuration request [1] (also the probe
// C0 01 F1 E1 C1) it sends its configuration frame [1, 8 (the ДАЖ-28 type), versions, config number, syringe, vials,
// depths, PP4, PP3] (AS24ConfigCadr); every 2 s and to a ping [0] it sends its state frame [4,
// busy bit + state, pause/ready/error, config number] (AS24StateCadr); a program [3, ...] is walked
// instruction by instruction (CommandBuilder sizes): each SetState (Mov Ax, state; SetState) sets the
// state it echoes, busy for a moment, then idle with a state frame at once; pause [7, 1, on] sets the
// pause flag; calibration [8, p] is accepted.
// Start: Welnovel.Periphery.AS2M24.Device.exe [/ip=127.0.0.1] [/port=4001]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Periphery.Compilers;
using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.AS2M24.Device
{
    public class As24Sampler : IDisposable
    {
        private const byte ConfigNum = 1;
        private readonly object _lock = new object();
        private TcpListener _listener;
        private volatile bool _disposed;
        private NetworkStream _stream;
        private int _state;
        private bool _pause;
        private DateTime _busyUntil = DateTime.MinValue;

        /// <summary>States the programs received have set, in order.</summary>
        public List<int> States { get; } = new List<int>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public static int Main(string[] args)
        {
            using (var sampler = new As24Sampler())
            {
                sampler.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "4001")));
                Console.WriteLine("ДАЖ-28 stand-in on {0}. Press Enter to stop.", sampler._listener.LocalEndpoint);
                Console.ReadLine();
            }
            return 0;
        }

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(() => Accept(_listener)) { IsBackground = true }.Start();
            new Thread(Report) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _disposed = true;
            _listener?.Stop();
            _stream?.Close();
        }

        private void Accept(TcpListener listener)
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                _stream = client.GetStream();
                var buffer = new byte[4096];
                var pending = new byte[0];
                try
                {
                    int read;
                    while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        pending = pending.Concat(buffer.Take(read)).ToArray();
                        foreach (var frame in Utils.GetCadrs(ref pending))
                            Process(frame);
                    }
                }
                catch (Exception)
                {
                }
                client.Close();
            }
        }

        private void Process(byte[] frame)
        {
            if (frame.Length == 0)
                return;
            switch (frame[0])
            {
                case 0:
                    SendState();
                    break;
                case 1:
                    var config = new AS24ConfigCadr { Version = 8, ConfigNum = ConfigNum, SyringeVolume = 10, SyringeScaleLength = 54, NeedleLength = 51, CountSampleVials = 28, CountWashVials = 2, MaxSampleVialDepth = 30, MaxSolventVialDepth = 30, MaxEvaporatorDepth = 37, PP4 = 0.3, PP3 = 0.274 };
                    Send(config.WorkArray);
                    break;
                case 3:
                    Run(frame);
                    _busyUntil = DateTime.Now.AddSeconds(0.5);
                    SendState();
                    break;
                case 7:
                    _pause = frame.Length > 2 && frame[2] != 0;
                    break;
            }
        }

        /// <summary>Follows the byte code after the frame id: AX as Mov sets it, the state as SetState sets it from AX.</summary>
        private void Run(byte[] frame)
        {
            var ax = 0;
            for (var pc = 1; pc < frame.Length;)
            {
                var command = frame[pc];
                if (command == CommandBuilder._Mov && pc + 5 < frame.Length && frame[pc + 1] == (byte)Reg.Ax)
                    ax = BitConverter.ToInt32(frame, pc + 2);
                else if (command == CommandBuilder._setState)
                    lock (States) States.Add(_state = ax & 0x7F);
                // A command that CommandTo gives no size for is stepped over as one byte.
                pc += CommandBuilder.CommandTo(command, CommandToStringType.Size) is int size && size > 0 ? size : 1;
            }
        }

        private void Report()
        {
            var last = DateTime.MinValue;
            var busy = false;
            while (!_disposed)
            {
                // Every 2 s, and at once when a program has been done.
                if (DateTime.Now - last > TimeSpan.FromSeconds(2) || busy && DateTime.Now >= _busyUntil)
                {
                    busy = DateTime.Now < _busyUntil;
                    last = DateTime.Now;
                    SendState();
                }
                busy |= DateTime.Now < _busyUntil;
                Thread.Sleep(50);
            }
        }

        private void SendState()
        {
            var state = new AS24StateCadr();
            state.SetState(DateTime.Now < _busyUntil, _state);
            state.SetPauseAndError(_pause, true, AS24StateError.None);
            state.SetValue(AS24State.ConfigNum, ConfigNum);
            Send(state.WorkArray);
        }

        private void Send(byte[] payload)
        {
            var stream = _stream;
            if (stream == null)
                return;
            var frame = Utils.BuildFinalCadr(payload);
            lock (_lock)
            {
                try { stream.Write(frame, 0, frame.Length); }
                catch (Exception) { }
            }
        }

        private static string GetValue(string[] args, string name, string defaultValue)
        {
            var prefix = "/" + name + "=";
            var arg = args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return arg == null ? defaultValue : arg.Substring(prefix.Length);
        }
    }
}
