// Stand-in for the Welratra autosampler that (Welnovel.VirtualChromatograph.Welratra) drives over Modbus
// ASCII: ":" + hex + LRC + CR LF frames to device 15 (Welnovel.VirtualChromatograph.Welratra's DevicePlugin). A request whose LRC is wrong is
// left unanswered; answers carry Welnovel.VirtualChromatograph.Welratra's CalcLrc. The registers are the image of Welnovel.VirtualChromatograph.Welratra's own
// device parts (AutosamplerModel, each part at its StartAddress, written and read with the part's Serialize):
// 03/04 read them, 06/16 write the holding parts; the command registers of AutosamplerCommands act (home, move
// to X/Y or to a vial, start and stop the sample sequence, inject a vial, clear the vial error, reset the valve
// counters and the RAM). It refuses with a Modbus exception what the device refuses: any command but stop while
// its sequence runs (busy, 06), as Welnovel.VirtualChromatograph.Welratra stops and waits before it homes or starts; a vial outside its tray of
// PositionsX x PositionsY and clearing a vial error it does not have (illegal value, 03); writes to its input
// registers or outside its map (illegal address, 02); other functions (01). The sequence plays StartVial to
// EndVial, NumberOfInjectionsForEachVial each: it moves to the vial (1 s); a vial outside the tray becomes its
// vial error and ends the sequence; an injection switches the injection valve there and back (two cycles), then
// the program's analysis time (minutes) passes.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;
using Welnovel.VirtualChromatograph.Welratra.ModBus;

namespace Welnovel.Welratra.Device
{
    public class WelratraDevice
    {
        public const byte DeviceId = 15;
        private const int RegisterCount = 0x200;
        private const int FirstCommand = 0x01C1;
        private const int XAddress = 0x0199;
        private const int YAddress = 0x019A;
        private readonly AutosamplerModel _model = new AutosamplerModel();
        private readonly byte[] _image = new byte[RegisterCount * 2];
        private readonly object _sync = new object();
        private volatile bool _stopSequence;

        public WelratraDevice(int positionsX = 10, int positionsY = 10)
        {
            _model.InstrumentInformation.ManufacturerId = "Welratra";
            _model.InstrumentInformation.ManufacturerDeviceId = "AS";
            _model.InstrumentInformation.Serial = "0001";
            _model.InstrumentInformation.DeviceClass = LcDeviceClass.Autosampler;
            _model.Positions.PositionsX = positionsX;
            _model.Positions.PositionsY = positionsY;
            _model.Positions.EndPositionX = 90;
            _model.Positions.EndPositionY = 90;
        }

        private IDevicePart[] Parts => new IDevicePart[]
        {
            _model.AnalysisProgram, _model.InstrumentInformation, _model.Positions, _model.SystemSettings, _model.Syringe,
            _model.SampleSequence, _model.Status, _model.ProgramStatus, _model.MotorPositions, _model.ActiveAnalysisProgram
        };

        private bool IsInput(IDevicePart part) => part == _model.Status || part == _model.ProgramStatus || part == _model.MotorPositions || part == _model.ActiveAnalysisProgram;

        private bool Running => _model.ProgramStatus.CurrentStateOfAnalysisSequence == AnalysisSequenceState.AnalysisSequenceRunning;

        private bool InTray(int vial) => vial >= 1 && vial <= _model.Positions.PositionsX * _model.Positions.PositionsY;

        /// <summary>The answer to one request frame, or null when the frame is not a request to this device.</summary>
        public byte[] Answer(byte[] frame)
        {
            var text = Encoding.ASCII.GetString(frame).Trim();
            if (!text.StartsWith(":") || text.Length < 15) return null;
            var request = Enumerable.Range(0, (text.Length - 3) / 2).Select(i => Convert.ToByte(text.Substring(1 + i * 2, 2), 16)).ToArray();
            if (request[0] != DeviceId) return null;
            if (!string.Equals(text.Substring(text.Length - 2), ModBusAscii.CalcLrc(request), StringComparison.OrdinalIgnoreCase)) return null;
            byte[] reply;
            lock (_sync) reply = Execute(request);
            return Encoding.ASCII.GetBytes(":" + string.Concat(reply.Select(b => b.ToString("X2"))) + ModBusAscii.CalcLrc(reply) + "\r\n");
        }

        private byte[] Execute(byte[] request)
        {
            var function = request[1];
            var address = request[2] << 8 | request[3];
            var value = request[4] << 8 | request[5];
            int code;
            switch (function)
            {
                case 0x03:
                case 0x04:
                    if (address + value > RegisterCount) return Refuse(request, 2);
                    foreach (var part in Parts) AtPart(part, stream => part.Serialize(new WriteWrapper(stream)));
                    return new byte[] { request[0], function, (byte)(value * 2) }.Concat(_image.Skip(address * 2).Take(value * 2)).ToArray();
                case 0x06:
                    code = address >= FirstCommand ? Command(address, value) : Write(address, request.Skip(4).Take(2).ToArray());
                    return code == 0 ? request.Take(6).ToArray() : Refuse(request, code);
                case 0x10:
                    code = Write(address, request.Skip(7).Take(value * 2).ToArray());
                    return code == 0 ? request.Take(6).ToArray() : Refuse(request, code);
                default:
                    return Refuse(request, 1);
            }
        }

        private static byte[] Refuse(byte[] request, int code) => new[] { request[0], (byte)(request[1] | 0x80), (byte)code };

        private void AtPart(IDevicePart part, Action<Stream> serialize)
        {
            var stream = new MemoryStream(_image) { Position = part.StartAddress * 2 };
            serialize(stream);
        }

        private int Write(int address, byte[] data)
        {
            var end = address + data.Length / 2;
            var parts = Parts.Where(p => p.StartAddress < end && address < p.StartAddress + p.Length).ToArray();
            if (end > FirstCommand || parts.Any(IsInput)) return 2;
            foreach (var part in parts) AtPart(part, stream => part.Serialize(new WriteWrapper(stream)));
            Array.Copy(data, 0, _image, address * 2, data.Length);
            foreach (var part in parts) AtPart(part, stream => part.Serialize(new ReadWrapper(stream)));
            return 0;
        }

        private int Command(int address, int value)
        {
            if (address == 0x01F4)
            {
                _stopSequence = true;
                return 0;
            }
            if (Running) return 6;
            switch (address)
            {
                case 0x01C1:
                    _model.AnalysisProgram = new AutosamplerAnalysisProgram();
                    _model.SampleSequence = new AutosamplerSampleSequence();
                    _model.Syringe = new AutosamplerSyringe();
                    return 0;
                case 0x01C2:
                    _model.Status.TotalNumOfSwitchingCyclesForInjectionValve = 0;
                    return 0;
                case 0x01C3:
                    _model.Status.TotalNumOfSwitchingCyclesForSyringeValve = 0;
                    return 0;
                case 0x01C4:
                case 0x01CC:
                    MoveTo(0, 0);
                    return 0;
                case 0x01C7:
                    MoveTo((_image[XAddress * 2] << 8 | _image[XAddress * 2 + 1]) / Consts.PositionCoef, (_image[YAddress * 2] << 8 | _image[YAddress * 2 + 1]) / Consts.PositionCoef);
                    return 0;
                case 0x01CF:
                    if (!InTray(value)) return 3;
                    MoveToVial(value);
                    return 0;
                case 0x01F3:
                    Play(_model.SampleSequence.StartVial, _model.SampleSequence.EndVial, Math.Max((int)_model.SampleSequence.NumberOfInjectionsForEachVial, 1));
                    return 0;
                case 0x01F8:
                    if (!InTray(value)) return 3;
                    Play(value, value, 1);
                    return 0;
                case 0x01F9:
                    if (value == 0 || value != _model.Status.VialError) return 3;
                    _model.Status.VialError = 0;
                    return 0;
                case 0x01F5:
                case 0x01F6:
                case 0x01F7:
                case 0x01FA:
                case 0x01FB:
                case 0x01FC:
                case 0x01FD:
                    // Washes, FRAM program load/save, needle service position, axis stop: acknowledged, nothing moves.
                    return 0;
                default:
                    return 2;
            }
        }

        private void MoveTo(float x, float y)
        {
            _model.MotorPositions.XAxisMotorPosition = x;
            _model.MotorPositions.YAxisMotorPosition = y;
        }

        private void MoveToVial(int vial)
        {
            var positions = _model.Positions;
            var column = (vial - 1) % positions.PositionsX;
            var row = (vial - 1) / positions.PositionsX;
            MoveTo(positions.StartPositionX + column * (positions.EndPositionX - positions.StartPositionX) / Math.Max(positions.PositionsX - 1, 1),
                   positions.StartPositionY + row * (positions.EndPositionY - positions.StartPositionY) / Math.Max(positions.PositionsY - 1, 1));
        }

        private void Play(int firstVial, int lastVial, int injections)
        {
            _stopSequence = false;
            _model.ProgramStatus.CurrentStateOfAnalysisSequence = AnalysisSequenceState.AnalysisSequenceRunning;
            new Thread(() =>
            {
                for (var vial = firstVial; vial <= lastVial && !_stopSequence; vial++)
                    for (var injection = 1; injection <= injections && !_stopSequence; injection++)
                    {
                        lock (_sync)
                        {
                            _model.ProgramStatus.CurrentVialOfSequence = vial;
                            _model.ProgramStatus.CurrentInjectionOfSequence = injection;
                            if (InTray(vial)) MoveToVial(vial);
                        }
                        Thread.Sleep(1000);
                        lock (_sync)
                        {
                            if (!InTray(vial))
                            {
                                _model.Status.VialError = vial;
                                _stopSequence = true;
                                break;
                            }
                            _model.Status.TotalNumOfSwitchingCyclesForInjectionValve += 2;
                        }
                        var start = DateTime.Now;
                        while (!_stopSequence && (DateTime.Now - start).TotalMinutes < _model.AnalysisProgram.AnalysisTime)
                        {
                            lock (_sync) _model.ProgramStatus.CurrentAnalysisTime = (float)(DateTime.Now - start).TotalMinutes;
                            Thread.Sleep(100);
                        }
                    }
                lock (_sync)
                {
                    MoveTo(0, 0);
                    _model.ProgramStatus.CurrentStateOfAnalysisSequence = AnalysisSequenceState.AnalysisSequenceStopped;
                }
            }) { IsBackground = true, Name = "Welratra sequence" }.Start();
        }
    }
}
