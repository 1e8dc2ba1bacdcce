// Stand-in for a headspace-family sampler (the HS protocol of Welnovel.Periphery.ASHS HSConnection).
// Directly (a Moxa NPort in TCP server mode, port 4001) it listens on loopback and takes C0 ... CRC16 C1
// frames; through the chromatograph (/aux=port) it connects as a client to the PM3 stand-in's AUX port and
// takes frames that carry only the CRC16 (each with its length in two bytes, low first, as the AUX port
// relays them); there, as a sampler on the chromatograph's line, it reports its config frame every 2 s
// until the Panel first speaks to it, since the Panel binds a sampler on the line only on such a report.
// It answers as the driver's code reads the frames:
//   01        config request  -> config frame 01 <type> ... (HSConfigCadr layout: versions, syringe,
//                                vial counts, depths x10, steps x1e4, thermostat positions)
//   00        ping            -> status frame
//   02        error reset     -> error cleared
//   03 <code> method          -> every SetState (Mov Ax,state; SetState) of the byte code is reported busy
//                                in turn, then the device is idle in the last state
//   07 01 b   pause           -> utility bit 1
// Status frames 04 <busy|state> <error> <utility> <holder> <shaker x10> <thermostat x10> <syringe x10>
// <needle x10> <tray x10> go out every second (the driver resets the link after 20 s of silence).
// It moves nothing and keeps no time: a method is done in a few hundred milliseconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.ASHS.Device
{
    public class HeadspaceDevice : IDisposable
    {
        // ModernCompiler byte code: Mov Ax, int32 (01 00 xx xx xx xx) then SetState (D0).
        private const byte OpMov = 0x01;
        private const byte RegAx = 0x00;
        private const byte OpSetState = 0xD0;

        private readonly object _lock = new object();
        private readonly bool _crcOnly;
        private TcpListener _listener;
        private Stream _stream;
        private Timer _timer;
        private volatile bool _disposed;
        private byte[] _input = new byte[0];
        private volatile bool _addressed;

        public HeadspaceDevice(byte samplerType = 9, bool crcOnly = false)
        {
            SamplerType = samplerType;
            _crcOnly = crcOnly;
        }

        /// <summary> Second byte of the config frame: 9 for ASHS. </summary>
        public byte SamplerType { get; }

        public byte State { get; private set; }

        public bool Busy { get; private set; }

        /// <summary> Error code of the status frame (1..0x7F block the driver until it sends 02). </summary>
        public byte Error { get; set; }

        public bool Pause { get; private set; }

        public bool ChromatographReady { get; set; } = true;

        public double ThermostatTemp { get; set; } = 80;

        public double SyringeTemp { get; set; } = 90;

        public double ShakerFrequency { get; set; }

        public byte ThermostatPositions { get; set; } = 12;

        public byte Vials { get; set; } = 40;

        /// <summary> Payloads received (CRC removed), for the log. </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary> Listens on address:port (0 takes a free port) as the sampler's Moxa does. </summary>
        public void Listen(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "HS stand-in" }.Start();
            _timer = new Timer(_ => SendState(), null, 1000, 1000);
        }

        /// <summary> Connects to the chromatograph's AUX relay (the PM3 stand-in) at host:port. </summary>
        public void ConnectAux(string host, int port)
        {
            var client = new TcpClient(host, port);
            new Thread(() => ReadLoop(client)) { IsBackground = true, Name = "HS stand-in AUX" }.Start();
            var ticks = 0;
            _timer = new Timer(_ =>
            {
                if (!_addressed && ticks++ % 2 == 0)
                    Send(ConfigFrame());
                if (_addressed)
                    SendState();
            }, null, 0, 1000);
        }

        private void AcceptLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                ReadLoop(client);
            }
        }

        private void ReadLoop(TcpClient client)
        {
            _stream = client.GetStream();
            _input = new byte[0];
            var buffer = new byte[4096];
            try
            {
                int read;
                while (_crcOnly && ReadFully(_stream, buffer, 2) == 2)
                {
                    var length = buffer[0] | buffer[1] << 8;
                    if (ReadFully(_stream, buffer, length) < length) break;
                    OnPayload(buffer.Take(length).ToArray());
                }
                while (!_crcOnly && (read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var chunk = buffer.Take(read).ToArray();
                    Utils.Copy(chunk, ref _input, _input.Length, chunk.Length);
                    foreach (var frame in Utils.GetCadrs(ref _input))
                        OnPayload(frame);
                }
            }
            catch (Exception)
            {
            }
            _stream = null;
            client.Close();
        }

        /// <summary> Reads count bytes into the buffer, from its start; 0 when the line is closed. </summary>
        private static int ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read, done = 0; done < count; done += read)
                if ((read = stream.Read(buffer, done, count - done)) <= 0) return done;
            return count;
        }

        private void OnPayload(byte[] frame)
        {
            if (frame.Length < 3 || !Crc.CheckCrc(frame))
                return;
            _addressed = true;
            var data = frame.Take(frame.Length - 2).ToArray();
            lock (Received)
                Received.Add(data);
            switch (data[0])
            {
                case 0x00:
                    SendState();
                    break;
                case 0x01:
                    Send(ConfigFrame());
                    break;
                case 0x02:
                    Error = 0;
                    SendState();
                    break;
                case 0x03:
                    var states = States(data).ToArray();
                    new Thread(() => Run(states)) { IsBackground = true }.Start();
                    break;
                case 0x07:
                    if (data.Length > 2 && data[1] == 0x01)
                        Pause = data[2] != 0;
                    SendState();
                    break;
            }
        }

        /// <summary> The states the byte code sets, in order. </summary>
        private static IEnumerable<byte> States(byte[] data)
        {
            for (var i = 1; i + 6 < data.Length; i++)
            {
                if (data[i] == OpMov && data[i + 1] == RegAx && data[i + 6] == OpSetState)
                    yield return (byte)(BitConverter.ToInt32(data, i + 2) & 0x7F);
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
                    SendState();
                    Thread.Sleep(100);
                }
                Busy = false;
                SendState();
            }
        }

        private byte[] ConfigFrame()
        {
            var frame = new List<byte> { 0x01, SamplerType, 1, 2, 3, 0 };
            frame.AddRange(BitConverter.GetBytes((ushort)25));   // syringe volume 2.5 ml
            frame.AddRange(BitConverter.GetBytes((ushort)600));  // scale length 60 mm
            frame.AddRange(BitConverter.GetBytes((ushort)500));  // needle length 50 mm
            frame.Add(0x04);                                      // thermostatted tray
            frame.Add(Vials);
            frame.Add(2);                                         // solvent vials
            frame.AddRange(BitConverter.GetBytes((ushort)400));  // sample vial depth 40 mm
            frame.AddRange(BitConverter.GetBytes((ushort)400));  // service vial depth
            frame.AddRange(BitConverter.GetBytes((ushort)300));  // evaporator depth
            frame.AddRange(BitConverter.GetBytes((ushort)750));  // carriage step 0.075
            frame.AddRange(BitConverter.GetBytes((ushort)750));  // needle step 0.075
            frame.Add(ThermostatPositions);
            return frame.ToArray();
        }

        private byte[] StateFrame()
        {
            var frame = new List<byte> { 0x04, (byte)((Busy ? 0x80 : 0) | State), Error,
                (byte)((ChromatographReady ? 1 : 0) | (Pause ? 2 : 0)), 0 };
            foreach (var value in new[] { ShakerFrequency, ThermostatTemp, SyringeTemp, SyringeTemp, 25.0 })
                frame.AddRange(BitConverter.GetBytes((short)Math.Round(value * 10)));
            return frame.ToArray();
        }

        public void SendState()
        {
            Send(StateFrame());
        }

        private void Send(byte[] payload)
        {
            var stream = _stream;
            if (stream == null || _disposed)
                return;
            var bytes = _crcOnly ? Utils.WrapCadrByCrc(payload) : Utils.BuildFinalCadr(payload);
            if (_crcOnly)
                bytes = new[] { (byte)bytes.Length, (byte)(bytes.Length >> 8) }.Concat(bytes).ToArray();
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
