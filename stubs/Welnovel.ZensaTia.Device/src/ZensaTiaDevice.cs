// Stand-in for the ZensaTia autosampler that ZensaTia.Peripheral drives over a direct connection. It takes
// TCP sessions of DLE STX ... DLE ETX frames (the MelsaNia ProtocolEncoder; header M P C and the byte-sum CRC in
// the fourth byte, frames with a wrong CRC are dropped) and answers the autosampler packets (M = 72, P = 0B):
// the configuration request (C = 82) with its front, back and tray types (its switches), as the plugin's
// CheckSupport reads them; it takes the other setups (basic, method, solvent/waste, calibration) and keeps the
// sequence setup (27: samplers, first and last vial, injections per vial); the actions (81) reset (01),
// stop (02) and start (03) a sampler or the sequence. A start plays the sequence set up: for each vial the
// sampler washes, draws, waits for injection, injects and reports analysing, counting the injections done and
// left; a start without a sequence setup raises DataSetupError, a vial outside the tray NoSampleBottle. Once the
// Panel has spoken to it, it reports each installed sampler's status (80) and the sequence status (83) every 500 ms.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.ZensaTia.Device
{
    public class ZensaTiaDevice : IDisposable
    {
        public class Sampler
        {
            public AsRunningStatus Status = AsRunningStatus.Ready;
            public AsAlarmStatus Alarm;
            public byte Current, Finished, Residue, First, Last, Count;
            public bool HasSequence;
            public int Run;
        }

        private readonly object _lock = new object();
        private readonly ProtocolEncoder _writer = new ProtocolEncoder();
        private TcpListener _listener;
        private NetworkStream _stream;
        private Timer _timer;
        private volatile bool _disposed;
        private volatile bool _reporting;

        /// <summary>Front and back autosampler types (AutosamplerType, 0 = none) and the sample tray (0 = none).</summary>
        public byte Front { get; set; } = (byte)AutosamplerType.FL1092T_A;
        public byte Back { get; set; }
        public byte Tray { get; set; }

        /// <summary>Vial positions of the tray, 1 to Vials.</summary>
        public int Vials { get; set; } = 150;

        /// <summary>Milliseconds each step of an injection takes.</summary>
        public int StepTime { get; set; } = 300;

        public readonly Sampler[] Samplers = { new Sampler(), new Sampler() };
        public SequenceRunningStatus SequenceStatus { get; private set; }
        public byte CurrentSequence { get; private set; }
        public byte TotalSequence { get; private set; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "ZensaTia stand-in" }.Start();
            _timer = new Timer(state => Report(), null, 500, 500);
        }

        private void Accept()
        {
            while (!_disposed)
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        _reporting = false;
                        _stream = client.GetStream();
                        var reader = new ProtocolEncoder { PacketReaded = Process };
                        var buffer = new byte[1024];
                        int count;
                        while ((count = _stream.Read(buffer, 0, buffer.Length)) > 0)
                            reader.AddBytes(new ArraySegment<byte>(buffer, 0, count));
                    }
                }
                catch (Exception)
                {
                    // The session ended (or the listener stopped); wait for the next one.
                }
                _stream = null;
            }
        }

        private byte Type(int sampler) => sampler == 0 ? Front : Back;

        private void Process(ArraySegment<byte> packet)
        {
            var bytes = packet.Array.Skip(packet.Offset).Take(packet.Count).ToArray();
            if (bytes.Length < 4 || !Crc.CheckCrc(new ArraySegment<byte>(bytes)) || bytes[0] != 0x72)
                return;
            if (bytes[1] != 0x0B)
                return;
            _reporting = true;
            var body = bytes.Skip(4).Concat(new byte[12]).Take(12).ToArray();
            lock (_lock)
            {
                switch (bytes[2])
                {
                    case 0x82:
                        Send(0x82, new byte[] { Front, Back, Tray, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
                        break;
                    case 0x81:
                        Act(body[0], body[1]);
                        break;
                    case 0x27:
                        TotalSequence = body[0];
                        CurrentSequence = body[1];
                        if (body[2] > 1)
                            break;
                        var sampler = Samplers[body[2]];
                        sampler.First = body[3];
                        sampler.Last = body[4];
                        sampler.Count = body[5];
                        sampler.HasSequence = true;
                        break;
                }
            }
        }

        private void Act(byte number, byte value)
        {
            if (number == (byte)AutoSamplerNumber.SequenceControl)
            {
                SequenceStatus = value == 0x03 ? SequenceRunningStatus.WaitingForReady : value == 0x02 ? SequenceRunningStatus.Stop : SequenceStatus;
                return;
            }
            if (number > 1 || Type(number) == 0)
                return;
            var sampler = Samplers[number];
            switch (value)
            {
                case 0x01:
                    sampler.Run++;
                    sampler.Alarm = AsAlarmStatus.Normal;
                    sampler.Status = AsRunningStatus.Ready;
                    break;
                case 0x02:
                    sampler.Run++;
                    sampler.Status = AsRunningStatus.Stop;
                    break;
                case 0x03:
                    if (sampler.Alarm != AsAlarmStatus.Normal)
                        break;
                    var vials = sampler.HasSequence ? sampler.Last >= sampler.First ? Enumerable.Range(sampler.First, sampler.Last - sampler.First + 1) : Enumerable.Range(sampler.Last, sampler.First - sampler.Last + 1).Reverse() : null;
                    sampler.Alarm = vials == null ? AsAlarmStatus.DataSetupError : vials.Any(v => v < 1 || v > Vials) ? AsAlarmStatus.NoSampleBottle : AsAlarmStatus.Normal;
                    if (sampler.Alarm != AsAlarmStatus.Normal)
                    {
                        sampler.Status = AsRunningStatus.Error;
                        break;
                    }
                    var run = ++sampler.Run;
                    var list = vials.ToArray();
                    new Thread(() => Play(sampler, run, list)) { IsBackground = true }.Start();
                    break;
            }
        }

        private void Play(Sampler sampler, int run, int[] vials)
        {
            var injections = Math.Max(1, (int)sampler.Count);
            sampler.Finished = 0;
            sampler.Residue = (byte)(vials.Length * injections);
            var steps = new[] { AsRunningStatus.SamplWash, AsRunningStatus.SampleExtraction, AsRunningStatus.InjectionWaiting, AsRunningStatus.Injection, AsRunningStatus.Analyzing };
            foreach (var vial in vials)
                for (var i = 0; i < injections; i++)
                    foreach (var step in steps)
                    {
                        lock (_lock)
                        {
                            if (sampler.Run != run || _disposed)
                                return;
                            sampler.Current = (byte)vial;
                            sampler.Status = step;
                            if (step == AsRunningStatus.InjectionWaiting && SequenceStatus != SequenceRunningStatus.Stop)
                                SequenceStatus = SequenceRunningStatus.WaitingForInjection;
                            if (step == AsRunningStatus.Analyzing)
                            {
                                sampler.Finished++;
                                sampler.Residue--;
                                if (SequenceStatus != SequenceRunningStatus.Stop)
                                    SequenceStatus = SequenceRunningStatus.Analyzing;
                            }
                        }
                        Thread.Sleep(StepTime);
                    }
            lock (_lock)
            {
                if (sampler.Run != run)
                    return;
                sampler.Status = AsRunningStatus.Ready;
                SequenceStatus = SequenceRunningStatus.Stop;
            }
        }

        private void Report()
        {
            if (!_reporting)
                return;
            lock (_lock)
            {
                for (var number = 0; number < 2; number++)
                {
                    if (Type(number) == 0)
                        continue;
                    var s = Samplers[number];
                    Send(0x80, new byte[] { (byte)number, (byte)s.Status, (byte)s.Alarm, s.Current, s.Finished, s.Residue, 0, 0, 0, 0, 0, 0 });
                }
                Send(0x83, new byte[] { (byte)SequenceStatus, 0, CurrentSequence, TotalSequence, 0, 0, 0, 0, 0, 0, 0, 0 });
            }
        }

        private void Send(byte c, byte[] body)
        {
            var stream = _stream;
            if (stream == null)
                return;
            var payload = new byte[] { 0x72, 0x0B, c, 0 }.Concat(body).ToArray();
            try
            {
                lock (_writer)
                {
                    var frame = _writer.EncodePacket(new ArraySegment<byte>(payload));
                    stream.Write(frame.Array, frame.Offset, frame.Count);
                }
            }
            catch (Exception)
            {
                // The Panel closed the session.
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _timer?.Dispose();
            _listener?.Stop();
            try { _stream?.Close(); } catch (Exception) { }
        }
    }
}
