/*
 * Reads or writes the instrument status report through one Serialize pass, where each Wrapper call
 * pairs a getter used for writing with a setter used for reading, so the same sequence defines
 * both directions of the wire layout. IsTransmitter is not carried in the data; the caller sets
 * it, and it chooses which tail follows the Leds byte and therefore also what MaxLength measures.
 * After a read, Updated fires once every field has been assigned. The bool[] properties at the end
 * regroup flag bits from Flame, Leaks and Periphery3 into per-detector views.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
    /// <summary>
    /// Instrument status report. Fields are read and written in wire order, and the layout after
    /// Leds depends on IsTransmitter.
    /// </summary>
    internal class StatePacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable
    {
        /// <summary>
        /// Shares id 0x40 with CommandPacket.
        /// </summary>
        public byte Id
        {
            get { return 0x40; }
        }

        /// <summary>
        /// The order of the wrapper calls is the byte order on the wire, so inserting, removing or
        /// reordering a call shifts every later field and breaks both reading and writing.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            // Writing always sends Pm2Stage.Null; reading converts the instrument stage code into
            // InstrumentStage.
            wrapper.AsByte<Pm2Stage>(() => Pm2Stage.Null, stage => Stage = StageConverter.ToInstrumentStage(stage));
            
            // Five single-byte flag sets follow the stage byte in this fixed order; Flame's bits
            // are read again by the detector arrays below.
            wrapper.AsByte(() => TemperatureTolerance, b => TemperatureTolerance = b);
            wrapper.AsByte(() => TemperatureBlocking, b => TemperatureBlocking = b);
            wrapper.AsByte(() => GasTolerance, b => GasTolerance = b);
            wrapper.AsByte(() => Flame, b => Flame = b);
            wrapper.AsByte(() => Periphery, b => Periphery = b);
            // Sent in seconds and kept in minutes: 150 s is read as 2.5 min. The product is
            // narrowed to 16 bits on writing.
            wrapper.AsUInt16(() => StageTime * 60, d => StageTime = d / 60);
            // DeviceSign is one byte and is the last field before the four 16-bit status words.
            wrapper.AsByte(() => DeviceSign, sign => DeviceSign = sign);
            
            // Detectors, Gas, Temperatures and Others each take two bytes in the order
            // Wrapper.AsUInt16 uses, unlike the valves field below, which is assembled by hand.
            wrapper.AsUInt16(() => Detectors, b => Detectors = b);
            wrapper.AsUInt16(() => Gas, us => Gas = us);
            wrapper.AsUInt16(() => Temperatures, us => Temperatures = us);
            wrapper.AsUInt16(() => Others, obj => Others = obj);

            // These four bytes end the part shared by both layouts; Leaks and Periphery3 also
            // supply the detector flag arrays.
            wrapper.AsByte(() => Leaks, b => Leaks = b);
            wrapper.AsByte(() => Periphery2, b => Periphery2 = b);
            wrapper.AsByte(() => Periphery3, b => Periphery3 = b);
            wrapper.AsByte(() => Leds, b => Leds = b);
            
            // IsTransmitter must be set before reading, since it chooses which tail layout
            // follows.
            if (IsTransmitter)
            {
                // The valves field is 24 bits big-endian: bytes 01 02 03 read as 0x010203. Writing
                // sends bytes 1 to 3 of the platform-order uint.
                wrapper.AsBytes(3, () => BitConverter.GetBytes(Valves).Skip(1).ToArray(), 
                    bytes => Valves = ((uint)bytes[0] << 16) | ((uint) bytes[1]<<8) | bytes[2]);
                
                // Taps and Faults are 16-bit words that exist only in the transmitter layout; on
                // other instruments they keep their previous values after a read.
                wrapper.AsUInt16(() => Taps, obj => Taps = obj);
                
                wrapper.AsUInt16(() => Faults, faults => Faults = faults);
                
                // Copies into the fixed 4-byte array, so the AmpStatus reference stays the same
                // across updates.
                wrapper.AsBytes(4, () => AmpStatus, bytes => Array.Copy(bytes, AmpStatus, bytes.Length));
                
                // Only read on transmitters (written as zero); seconds are turned into minutes, so
                // 90 becomes 1.5.
                wrapper.AsUInt32(() => 0u, d => OperatingTime = d/60.0);
                
            }
            else
            {
                // Seconds on the wire and minutes in the property, the same conversion as
                // StageTime; this time field exists only in the non-transmitter layout.
                wrapper.AsUInt16(() => TimeToIgnition * 60, d => TimeToIgnition = d/60);
                // Unlike the transmitter branch, OperatingTime is written back here, converted
                // from minutes to seconds.
                wrapper.AsUInt32(() => OperatingTime * 60, d => OperatingTime = d/60);

                // Bit 0 and bit 1 of this byte are the two sequence-started flags.
                wrapper.AsByte(() => (byte)0, ReadSequenceStarted);
            }

            // Raising the event only after the last field is set means handlers never see a mix of
            // old and new values from one message; writing raises nothing.
            if (wrapper is ReaderWrapper) Updated.RaiseUpdated(this);
        }

        /// <summary>
        /// Switches Serialize between the transmitter tail (valves, taps, faults, amplifier status,
        /// operating time) and the other tail (ignition time, operating time, sequence byte), so
        /// the expected byte count depends on it.
        /// </summary>
        public bool IsTransmitter { get; set; }

        public bool IsK7000 { get; set; }

        /// <summary>
        /// BitArray puts the least significant bit of the byte at index 0, so byte 0x02 gives
        /// IsSequenceStarted1 false and IsSequenceStarted2 true; bits 2 to 7 are ignored.
        /// </summary>
        private void ReadSequenceStarted(byte b)
        {
            BitArray bits = new BitArray(new[] { b });
            IsSequenceStarted1 = bits[0];
            IsSequenceStarted2 = bits[1];
        }

        /// <summary>
        /// Measured on this instance, so it follows the layout that IsTransmitter chooses.
        /// </summary>
        byte IPacket<byte>.MaxLength
        {
            get { return this.Length(); }
        }

        /// <summary>
        /// Raised by Serialize after a read, as a whole-packet signal in addition to the
        /// per-property notifications from SetProperty.
        /// </summary>
        public event EventHandler Updated;

        [MeasuredParameter]
        public InstrumentStage Stage
        {
            get { return _stage; }
            set
            {
                SetProperty(ref _stage, value);
            }
        }

        private InstrumentStage _stage;
        
        private TemperatureTolerance _temperatureTolerance;
        private TemperatureBlocking _temperatureBlocking;
        private GasTolerance _gasTolerance;
        private Flame _flame;
        private Periphery _periphery;
        private double _stageTime;

        public TemperatureTolerance TemperatureTolerance
        {
            get { return _temperatureTolerance; }
            set { SetProperty(ref _temperatureTolerance, value); }
        }

        public TemperatureBlocking TemperatureBlocking
        {
            get { return _temperatureBlocking; }
            set { SetProperty(ref _temperatureBlocking, value);  }
        }

        public GasTolerance GasTolerance
        {
            get { return _gasTolerance; }
            set { SetProperty(ref _gasTolerance, value);  }
        }

        public Flame Flame
        {
            get { return _flame; }
            set { SetProperty(ref _flame, value);  }
        }

        public Periphery Periphery
        {
            get { return _periphery; }
            set { SetProperty(ref _periphery, value);  }
        }

        [MeasuredParameter]
        public double StageTime
        {
            get { return _stageTime; }
            set { SetProperty(ref _stageTime, value); }
        }

        private DeviceSign _deviceSign;

        public DeviceSign DeviceSign
        {
            get { return _deviceSign; }
            set { SetProperty(ref _deviceSign, value); }
        }

        private Detectors _detectors;

        public Detectors Detectors
        {
            get { return _detectors; }
            set { SetProperty(ref _detectors, value);  }
        }

        private Gases _gas;

        public Gases Gas
        {
            get { return _gas; }
            set { SetProperty(ref _gas, value); }
        }

        private Temperatures _temperatures;

        public Temperatures Temperatures
        {
            get { return _temperatures;  }
            set { SetProperty(ref _temperatures, value); }
        }

        private Others _others;
        public Others Others
        {
            get { return _others; }
            set { SetProperty(ref _others, value); }
        }

        private Leaks _leaks;
        public Leaks Leaks
        {
            get { return _leaks; }
            set { SetProperty(ref _leaks, value); }
        }

        private Periphery2 _periphery2;

        public Periphery2 Periphery2
        {
            get { return _periphery2; }
            set { SetProperty(ref _periphery2, value); }
        }

        private Periphery3 _periphery3;
        public Periphery3 Periphery3
        {
            get { return _periphery3; }
            set { SetProperty(ref _periphery3, value); }
        }

        private Leds _leds;

        [MeasuredParameter]
        public Leds Leds
        {
            get { return _leds; }
            set { SetProperty(ref _leds, value); }
        }

        private double _timeToIgnition;

        public double TimeToIgnition
        {
            get { return _timeToIgnition; }
            set { SetProperty(ref _timeToIgnition, value); }
        }

        private double _operatingTime;

        public double OperatingTime
        {
            get { return _operatingTime; }
            set { SetProperty(ref _operatingTime, value); }
        }

        private bool _isSequenceStarted1;

        public bool IsSequenceStarted1
        {
            get { return _isSequenceStarted1; }
            set { SetProperty(ref _isSequenceStarted1, value); }
        }

        private bool _isSequenceStarted2;

        public bool IsSequenceStarted2
        {
            get { return _isSequenceStarted2; }
            set { SetProperty(ref _isSequenceStarted2, value); }
        }

        private uint _valves;
        /// <summary>
        /// This public, writable string is passed to SetProperty as the name reported for Valves,
        /// so assigning it changes the name that listeners receive.
        /// </summary>
        public string ValvesPropertyName = "Valves";
        
        public uint Valves
        {
            get { return _valves; }
            set
            {
                SetProperty(ref _valves, value, ValvesPropertyName);
            }
        }

        private ushort _taps;
        /// <summary>
        /// Used the same way as ValvesPropertyName, for Taps.
        /// </summary>
        public string TapsPropertyName = "Taps";
        public ushort Taps
        {
            get { return _taps; }
            set
            {
                SetProperty(ref _taps, value,TapsPropertyName);
            }
        }

        private Faults _faults;
        /// <summary>
        /// Used the same way as ValvesPropertyName, for Faults.
        /// </summary>
        public string FaultsPropertyName = "Faults";
        public Faults Faults
        {
            get { return _faults; }
            set
            {
                SetProperty(ref _faults, value, FaultsPropertyName);
            }
        }

        /// <summary>
        /// The size matches the 4-byte amplifier field; the getter returns this same array, so a
        /// read changes its contents in place and no property change is raised for AmpStatus.
        /// </summary>
        private readonly byte[] _ampStatus = new byte[4];
        public byte[] AmpStatus {
            get { return _ampStatus; }
        }

        /// <summary>
        /// Each of these arrays is indexed by detector number 1 to 3, collecting flags spread over
        /// several status bytes.
        /// </summary>
        public bool[] TcdNotReady
        {
            // A new array is built on every get from the current Flame and Leaks values, so it is
            // never stale, but it raises no change notice of its own; index 0 is detector 1.
            get
            {
                return new[]
                {
                    Flame.HasFlag(Flame.Tcd1NotReady),
                    Flame.HasFlag(Flame.Tcd2NotReady),
                    Leaks.HasFlag(Leaks.Tcd3NotReady)
                };
            }
        }

        /// <summary>
        /// The spiral flags follow the same layout as TcdNotReady: detectors 1 and 2 come from
        /// Flame and detector 3 from Leaks.
        /// </summary>
        public bool[] TcdSpiralIsOn
        {
            get
            {
                return new[]
                {
                    Flame.HasFlag(Flame.Tcd1SpiralOn),
                    Flame.HasFlag(Flame.Tcd2SpiralOn),
                    Leaks.HasFlag(Leaks.Tcd3SpiralOn)
                };
            }
        }

        /// <summary>
        /// For this detector type, detector 1 comes from Leaks and detectors 2 and 3 from
        /// Periphery3, so Flame plays no part here.
        /// </summary>
        public bool[] CcdNotReady
        {
            get
            {
                return new[]
                {
                    Leaks.HasFlag(Leaks.Ccd1NotReady),
                    Periphery3.HasFlag(Periphery3.Ccd2NotReady),
                    Periphery3.HasFlag(Periphery3.Ccd3NotReady)
                };
            }
        }

        /// <summary>
        /// These are built like CcdNotReady, with the spiral-on bits taken from the same two flag
        /// sets.
        /// </summary>
        public bool[] CcdSpiralIsOn
        {
            get
            {
                return new[]
                {
                    Leaks.HasFlag(Leaks.Ccd1SpiralOn),
                    Periphery3.HasFlag(Periphery3.Ccd2SpiralOn),
                    Periphery3.HasFlag(Periphery3.Ccd3SpiralOn)
                };
            }
        }

        public bool[] FidNoFlame
        {
            get
            {
                // A third flame detector has no status bit, so its slot is always false.
                return new[]
                {
                    Flame.HasFlag(Flame.Fid1NoFlame),
                    Flame.HasFlag(Flame.Fid2NoFlame),
                    false
                };
            }
        }

        /// <summary>
        /// The second flame-photometric flag comes from Periphery3 rather than Flame, and the slot
        /// for detector 3 is always false.
        /// </summary>
        public bool[] FpdNoFlame
        {
            get
            {
                return new[]
                {
                    Flame.HasFlag(Flame.FpdNoFlame),
                    Periphery3.HasFlag(Periphery3.Fpd2NoFlame),
                    false
                };
            }
        }
    }
}
