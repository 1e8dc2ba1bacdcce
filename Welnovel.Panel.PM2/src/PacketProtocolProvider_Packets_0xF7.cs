/*
 * Defines the packets with identifiers 0xF7 to 0xFC: instrument configuration (plus a
 * current-configuration variant with the same layout), detector numbering, voltage diagnostics,
 * per-amplifier information and amplifier firmware chunks. Each Serialize maps properties onto the
 * wrapper in a fixed wire order by passing a getter and a setter, so one method covers both
 * directions. When the wrapper is a ReaderWrapper, the properties are filled in and Updated is
 * raised afterwards. Several packets size their payload from current contents, so those lists and
 * arrays must be populated before reading. Amplifier information packets share one identifier and
 * are told apart by decoding the payload ahead of time and then rewinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    /// <summary>
    /// Layout: five count bytes, then 8 amplifier slots of three bytes, 3 temperature channels of
    /// two, 4 gas channels of two, 4 valve-type bytes and one pressure-sensor flag, giving 5 + 24 +
    /// 6 + 8 + 4 + 1 = 48 AsByte fields.
    /// </summary>
    internal class InstrumentConfigPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const Byte ID = 0xF7;

        #region Члены IPacket<byte>

        /// <summary>
        /// Implemented as a public virtual property rather than explicitly, so
        /// InstrumentCurrentConfigPacket can replace the identifier while reusing the whole layout.
        /// </summary>
        public virtual byte Id
        {
            get { return ID; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        /// <summary>
        /// Measured once from a fresh InstrumentConfigPacket at type initialization. The subclass
        /// inherits this value, which fits because both share a layout whose size does not depend
        /// on contents.
        /// </summary>
        private static readonly Byte MaxLength = new Lazy<Byte>(() => new InstrumentConfigPacket().Length()).Value;

        #endregion

        #region Данные

        public event EventHandler Updated;

        private Byte _ampNumber;
        private Byte _tempChannelsNumber;
        private Byte _gasChannelsNumber;
        private Byte _tapsNumber;
        private Byte _valvesNumber;
        private Boolean _pressureSensorPresent;

        /// <summary>
        /// Fixed slot arrays. Every slot is always serialized, whatever AmpNumber,
        /// TempChannelsNumber, GasChannelsNumber or ValvesNumber hold, so those counts do not limit
        /// what goes on the wire.
        /// </summary>
        public readonly Amp[] Amps = new[] {new Amp(), new Amp(), new Amp(), new Amp(), new Amp(), new Amp(), new Amp(), new Amp()};
        public readonly TempChannel[] TempChannels = new[] {new TempChannel(), new TempChannel(), new TempChannel()};
        public readonly GasChannel[] GasChannels = new[] {new GasChannel(), new GasChannel(), new GasChannel(), new GasChannel()};
        public readonly Byte[] ValveTypes = new Byte[4];

        /// <summary>
        /// Each of these name fields is passed to SetProperty as its name argument. They are public
        /// mutable fields, so reassigning one changes the name used from then on.
        /// </summary>
        public String AmpNumberPropertyName = nameof(AmpNumber);
        public Byte AmpNumber {
            get { return _ampNumber; }
            set { SetProperty(ref _ampNumber, value, AmpNumberPropertyName); }
        }
        public String TempChannelsNumberPropertyName = nameof(TempChannelsNumber);
        public Byte TempChannelsNumber {
            get { return _tempChannelsNumber; }
            set { SetProperty(ref _tempChannelsNumber, value, TempChannelsNumberPropertyName); }
        }
        public String GasChannelsNumberPropertyName = nameof(GasChannelsNumber);
        public Byte GasChannelsNumber {
            get { return _gasChannelsNumber; }
            set { SetProperty(ref _gasChannelsNumber, value, GasChannelsNumberPropertyName); }
        }
        public String TapsNumberPropertyName = nameof(TapsNumber);
        public Byte TapsNumber {
            get { return _tapsNumber; }
            set { SetProperty(ref _tapsNumber, value, TapsNumberPropertyName); }
        }
        public String ValvesNumberPropertyName = nameof(ValvesNumber);
        public Byte ValvesNumber {
            get { return _valvesNumber; }
            set { SetProperty(ref _valvesNumber, value, ValvesNumberPropertyName); }
        }
        public String PressureSensorPresentPropertyName = nameof(PressureSensorPresent);
        public Boolean PressureSensorPresent {
            get { return _pressureSensorPresent; }
            set { SetProperty(ref _pressureSensorPresent, value, PressureSensorPresentPropertyName); }
        }

        /// <summary>
        /// Plain holders without change notification. A read sets their properties in place, so the
        /// objects in the arrays are never replaced.
        /// </summary>
        public class Amp
        {
            public Byte Address { get; set; }
            public Byte Code { get; set; }
            public Byte Number { get; set; }
        }

        public class TempChannel
        {
            public Byte Address { get; set; }
            public Byte Code { get; set; }
        }

        public class GasChannel
        {
            public Byte Address { get; set; }
            public Byte RegulatorType { get; set; }
        }

        #endregion

        #region Члены IBinarySerializable

        public void Serialize(Wrapper wrapper)
        {
            // The count bytes come first, in this order; reordering or inserting a field shifts
            // every later byte.
            wrapper.AsByte(() => AmpNumber, b => AmpNumber = b);
            wrapper.AsByte(() => TempChannelsNumber, b => TempChannelsNumber = b);
            wrapper.AsByte(() => GasChannelsNumber, b => GasChannelsNumber = b);
            wrapper.AsByte(() => TapsNumber, b => TapsNumber = b);
            wrapper.AsByte(() => ValvesNumber, b => ValvesNumber = b);

            // Each amplifier contributes Address, Code and Number in that order, 24 bytes across
            // the 8 slots.
            foreach (var amp in Amps)
            {
                // ReSharper disable once AccessToModifiedClosure
                var tamp = amp;
                wrapper.AsByte(() => tamp.Address, b => tamp.Address = b);
                wrapper.AsByte(() => tamp.Code, b => tamp.Code = b);
                wrapper.AsByte(() => tamp.Number, b => tamp.Number = b);
            }

            foreach (var channel in TempChannels)
            {
                var tChannel = channel;
                wrapper.AsByte(() => tChannel.Address, b => tChannel.Address = b);
                wrapper.AsByte(() => tChannel.Code, b => tChannel.Code = b);
            }

            foreach (var channel in GasChannels)
            {
                var tGasChannel = channel;
                wrapper.AsByte(() => tGasChannel.Address, b => tGasChannel.Address = b);
                wrapper.AsByte(() => tGasChannel.RegulatorType, b => tGasChannel.RegulatorType = b);
            }

            // The loop bound is the literal 4, matching the length of ValveTypes. The index copy
            // keeps each lambda tied to its own slot.
            for (int i = 0; i < 4; i++)
            {
                var ti = i;
                wrapper.AsByte(() => ValveTypes[ti], b => ValveTypes[ti] = b);
            }
            // Encoded as 0x01 or 0x00. On read, only exactly 0x01 gives true, so 0x02 or 0xFF both
            // read as false.
            wrapper.AsByte(() => (Byte)(PressureSensorPresent ? 0x01 : 0x00), b => PressureSensorPresent = (b == 0x01));

            // Raised only after the whole payload has been read, so handlers find every field
            // already filled.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #endregion

        /// <summary>
        /// Invoked from Serialize only after a read; virtual so a subclass can extend it.
        /// </summary>
        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Same 48-field layout and Updated behaviour as its base, reported under identifier 0xF8
    /// through the overridden Id.
    /// </summary>
    internal class InstrumentCurrentConfigPacket : InstrumentConfigPacket
    {
        private const Byte ID = 0xF8;

        public override Byte Id
        {
            get { return ID; }
        }
    }

    /// <summary>
    /// Variable-length list of detector records, each a UInt32 unique address followed by a type
    /// byte and a number byte.
    /// </summary>
    internal class AmpNumberDistributionPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const Byte Id = 0xF9;

        #region Члены IPacket<byte>

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            // Recomputed on every access from the current contents, so it follows how many
            // detectors the list holds at that moment.
            get { return this.Length(); }
        }

        #endregion

        #endregion

        #region Данные

        public event EventHandler Updated;

        /// <summary>
        /// Never replaced; callers add or remove Detector objects through the Detectors property.
        /// </summary>
        private readonly List<Detector> _detectors = new List<Detector>();
        public List<Detector> Detectors
        {
            get { return _detectors; }
        }

        public class Detector : NotifyPropertyChanged
        {
            private UInt32 _uniqueAddress;
            private Byte _detectorType;
            private Byte _detectorNumber;

            public String UniqueAddressPropertyName = nameof(UniqueAddress);
            public UInt32 UniqueAddress
            {
                get { return _uniqueAddress; }
                set { SetProperty(ref _uniqueAddress, value, UniqueAddressPropertyName); }
            }
            public String DetectorTypePropertyName = nameof(DetectorType);
            public Byte DetectorType
            {
                get { return _detectorType; }
                set { SetProperty(ref _detectorType, value, DetectorTypePropertyName); }
            }
            public String DetectorNumberPropertyName = nameof(DetectorNumber);
            public Byte DetectorNumber
            {
                get { return _detectorNumber; }
                set { SetProperty(ref _detectorNumber, value, DetectorNumberPropertyName); }
            }
        }

        #endregion

        #region Члены IBinarySerializable

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            // Only existing entries are visited. A read fills the Detector objects already in the
            // list and never adds or removes any, so the list must hold the expected number of
            // records first. With an empty list nothing is read or written, yet a read still
            // raises Updated.
            foreach (var detector in _detectors)
            {
                var udetector = detector;
                wrapper.AsUInt32(() => udetector.UniqueAddress, u => udetector.UniqueAddress = u);
                wrapper.AsByte(() => udetector.DetectorType, b => udetector.DetectorType = b);
                wrapper.AsByte(() => udetector.DetectorNumber, b => udetector.DetectorNumber = b);
            }

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #endregion

        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Six measurements, two pressures and four voltages, carried as UInt16 fixed-point values in
    /// hundredths, 12 bytes in all.
    /// </summary>
    internal class VoltageDiagnosticsPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const Byte Id = 0xFA;

        #region Члены IPacket<byte>

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            // Recomputed on every access from the current contents rather than cached.
            get { return this.Length(); }
        }

        #endregion

        #endregion

        #region Данные

        public event EventHandler Updated;

        public string Pressure1PropertyName = nameof(Pressure1), Pressure2PropertyName = nameof(Pressure2);
        public string V24PropertyName = nameof(V24), V12PropertyName = nameof(V12);
        public string V5PropertyName = nameof(V5), V3PropertyName = nameof(V3);

        /// <summary>
        /// Kept as double, but only two decimal places survive a round trip through the packet.
        /// </summary>
        private double _pressure1, _pressure2;
        private double _v24, _v12, _v5, _v3;

        public double Pressure1
        {
            get { return _pressure1; }
            set { SetProperty(ref _pressure1, value, Pressure1PropertyName); }
        }

        public double Pressure2
        {
            get { return _pressure2; }
            set { SetProperty(ref _pressure2, value, Pressure2PropertyName); }
        }

        public double V24
        {
            get { return _v24; }
            set { SetProperty(ref _v24, value, V24PropertyName); }
        }

        public double V12
        {
            get { return _v12; }
            set { SetProperty(ref _v12, value, V12PropertyName); }
        }
        
        public double V5
        {
            get { return _v5; }
            set { SetProperty(ref _v5, value, V5PropertyName); }
        }

        public double V3
        {
            get { return _v3; }
            set { SetProperty(ref _v3, value, V3PropertyName); }
        }

        #endregion

        #region Члены IBinarySerializable

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            // The whole 12-byte block is built from the properties, goes through the wrapper, and
            // on read the properties are recomputed from the raw bytes.
            var data = new Byte[12];
            // Writing only: each value is multiplied by 100, rounded with Math.Round's default
            // to-even rule and cast to UInt16, e.g. V24 = 24.37 becomes 2437. Values below 0 or
            // above 655.35 do not fit in a UInt16 and are not preserved.
            if (!(wrapper is ReaderWrapper))
                using (var stream = new System.IO.MemoryStream(data))
                    foreach (var value in new[] { Pressure1, Pressure2, V24, V12, V5, V3 })
                        stream.WriteUInt16((UInt16)Math.Round(value * 100.0), false);
            // On write the encoded array is handed out. On read the setter replaces the
            // zero-filled placeholder with the 12 bytes from the wrapper.
            wrapper.AsBytes(12, () => data, bytes => data = bytes);
            // Writing stops here; otherwise the decode below would overwrite the properties with
            // their own rounded values and raise Updated.
            if (!(wrapper is ReaderWrapper))
                return;

            // Decoded in the same order they were packed (Pressure1, Pressure2, V24, V12, V5, V3);
            // e.g. raw 1205 gives V12 = 12.05.
            using (var stream = new System.IO.MemoryStream(data))
            {
                Pressure1 = stream.ReadUInt16(false) / 100.0;
                Pressure2 = stream.ReadUInt16(false) / 100.0;
                V24 = stream.ReadUInt16(false) / 100.0;
                V12 = stream.ReadUInt16(false) / 100.0;
                V5 = stream.ReadUInt16(false) / 100.0;
                V3 = stream.ReadUInt16(false) / 100.0;
            }

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #endregion

        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Amplifier description made of three length-prefixed sections. Several instances share
    /// identifier 0xFB and are told apart by SoftAmpType and Number through the IExtraIdPacket
    /// members.
    /// </summary>
    internal class AmpSpecialInformationPacket : NotifyPropertyChanged, IPacket<byte>, IExtraIdPacket<byte>
    {
        #region Характеристики пакета
        
        private const Byte Id = 0xFB;

        #region Члены IPacket<byte>

        byte IPacket<byte>.Id {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            // Depends on the current Size and string fields, so it changes with the contents.
            get { return this.Length(); }
        }

        #endregion

        #endregion

        #region Данные

        public event EventHandler Updated;

        public const string SizePropertyName = nameof(Size);
        private Byte _size;
        public const string UniqueNumberPropertyName = nameof(UniqueNumber);
        private UInt32 _uniqueNumber;
        public String SerialPropertyName = nameof(Serial);
        private String _serial;
        public String TypePropertyName = nameof(Type);
        private Byte _type;
        public String SubTypePropertyName = nameof(SubType);
        private Byte _subType;
        public String HardVersionPropertyName = nameof(HardVersion);
        private UInt16 _hardVersion;
        public String ModuleNamePropertyName = nameof(ModuleName);
        private String _moduleName;
        public String FlashSizePropertyName = nameof(FlashSize);
        private UInt32 _flashSize;
        public String EepropmSizePropertyName = nameof(EepropmSize);
        private UInt32 _eepropmSize;
        public String LoaderIdPropertyName = nameof(LoaderId);
        private String _loaderId;
        public String SoftVersionPropertyName = nameof(SoftVersion);
        private String _softVersion;
        public String SoftAmpTypePropertyName = nameof(SoftAmpType);
        private AmplifierDetectors _softAmpType;
        public String NumberPropertyName = nameof(Number);
        private Byte _number;
        public String AddressPropertyName = nameof(Address);
        private Byte _address;

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            // First section: Size, then fixed fields whose widths 4, 8, 1, 1 and 2 are the
            // subtrahends used for ModuleName below.
            wrapper.AsByte(() => Size, b => Size = b);
            wrapper.AsUInt32(() => UniqueNumber, u => UniqueNumber = u);
            wrapper.AsString(8, () => Serial, s => Serial = s);
            wrapper.AsByte(() => Type, b => Type = b);
            wrapper.AsByte(() => SubType, b => SubType = b);
            wrapper.AsUInt16(() => HardVersion, i => HardVersion = i);

            // ModuleName gets Size minus 16, e.g. Size 40 gives 24. The subtraction is done in
            // int, and Math.Max turns a Size below 16 into length zero instead of a negative one.
            wrapper.AsString(Math.Max(Size - 4 - 8 - 1 - 1 - 2, 0), () => ModuleName, s => ModuleName = s);

            // The second section reuses Size for its own length byte, overwriting the first
            // section's value. LoaderId gets Size minus 9, e.g. Size 20 gives 11.
            wrapper.AsByte(() => Size, b => Size = b);
            wrapper.AsUInt32(() => FlashSize, u => FlashSize = u);
            wrapper.AsUInt32(() => EepropmSize, u => EepropmSize = u);
            wrapper.AsString(Math.Max(Size - 4 - 4 - 1, 0), () => LoaderId, s => LoaderId = s);

            // Third section: SoftVersion gets Size minus 1, followed by three single bytes. After
            // a read, Size holds this third length byte.
            wrapper.AsByte(() => Size, b => Size = b);
            wrapper.AsString(Math.Max(Size - 1, 0), () => SoftVersion, s => SoftVersion = s);
            // Stored on the wire as one byte and cast to AmplifierDetectors; the cast accepts any
            // byte value, whether or not the enum names it.
            wrapper.AsByte(() => (Byte)SoftAmpType, b => SoftAmpType = (AmplifierDetectors)b);
            wrapper.AsByte(() => Number, b => Number = b);
            wrapper.AsByte(() => Address, b => Address = b);

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }
        
        public byte Size
        {
            get { return _size; }
            set { SetProperty(ref _size, value, SizePropertyName); }
        }

        public uint UniqueNumber
        {
            get { return _uniqueNumber; }
            set { SetProperty(ref _uniqueNumber, value, UniqueNumberPropertyName); }
        }

        public string Serial
        {
            get { return _serial; }
            set { SetProperty(ref _serial, value, SerialPropertyName); }
        }

        public byte Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, TypePropertyName); }
        }

        public byte SubType
        {
            get { return _subType; }
            set { SetProperty(ref _subType, value, SubTypePropertyName); }
        }

        public ushort HardVersion
        {
            get { return _hardVersion; }
            set { SetProperty(ref _hardVersion, value, HardVersionPropertyName); }
        }

        public string ModuleName
        {
            get { return _moduleName; }
            set { SetProperty(ref _moduleName, value, ModuleNamePropertyName); }
        }

        public uint FlashSize
        {
            get { return _flashSize; }
            set { SetProperty(ref _flashSize, value, FlashSizePropertyName); }
        }

        public uint EepropmSize
        {
            get { return _eepropmSize; }
            set { SetProperty(ref _eepropmSize, value, EepropmSizePropertyName); }
        }

        public string LoaderId
        {
            get { return _loaderId; }
            set { SetProperty(ref _loaderId, value, LoaderIdPropertyName); }
        }

        public string SoftVersion
        {
            get { return _softVersion; }
            set { SetProperty(ref _softVersion, value, SoftVersionPropertyName); }
        }

        public AmplifierDetectors SoftAmpType {
            get { return _softAmpType; }
            set { SetProperty(ref _softAmpType, value, SoftAmpTypePropertyName); }
        }

        public byte Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value, NumberPropertyName); }
        }

        public byte Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value, AddressPropertyName); }
        }
        
        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Scratch instance shared by every SelectPacket call, used to decode a payload before a
        /// match is chosen; each call overwrites its state.
        /// </summary>
        private static readonly AmpSpecialInformationPacket _ampHelper = new AmpSpecialInformationPacket();

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            // Remembers where the payload starts so the wrapper can be rewound after the helper
            // decodes it.
            var index = wrapper.Position;
            ((IBinarySerializable)_ampHelper).Serialize(wrapper);

            // Matches on SoftAmpType and Number, the same pair IsEqualsWith compares;
            // FirstOrDefault gives null when no packet in source matches.
            var result = source.OfType<AmpSpecialInformationPacket>().FirstOrDefault(p => p.SoftAmpType == _ampHelper.SoftAmpType && p.Number == _ampHelper.Number);
            // Steps back by exactly the bytes the helper consumed, so the chosen packet reads the
            // payload from its start.
            wrapper.Back((Int32)(wrapper.Position - index));

            return result;
        }

        /// <summary>
        /// Identity among amplifier packets: same class, equal SoftAmpType and equal Number; every
        /// other field, Serial included, is ignored.
        /// </summary>
        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var ampPacket = packet as AmpSpecialInformationPacket;
            return ampPacket != null && Equals(ampPacket.SoftAmpType, SoftAmpType) && Number == ampPacket.Number;
        }
    }

    /// <summary>
    /// Firmware chunk: one Counter byte followed by as many raw bytes as Data currently holds.
    /// </summary>
    public class AmpFirmwarePacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const byte Id = 0xFC;

        #region Члены IPacket<byte>
        
        byte IPacket<byte>.Id {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            // Follows the current Data length, so it changes whenever Data is replaced.
            get { return this.Length(); }
        }

        #endregion
        
        #endregion

        #region Данные

        public event EventHandler Updated;
        
        private Byte _counter;
        private Byte[] _data;

        public String CounterPropertyName = nameof(Counter);
        public Byte Counter
        {
            get { return _counter; }
            set { SetProperty(ref _counter, value, CounterPropertyName); }
        }
        public String DataPropertyName = nameof(Data);
        public Byte[] Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value, DataPropertyName); }
        }

        #endregion

        #region Члены IBinarySerializable

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Counter, b => Counter = b);
            // The byte count comes from the existing Data array for reading as well as writing, so
            // Data must already hold an array of the expected length; a null Data throws at
            // Data.Length. For example, a 64-byte array means 64 bytes are read after Counter.
            wrapper.AsBytes(Data.Length, () => Data, bytes => Data = bytes);

            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #endregion

        protected virtual void RaiseUpdated()
        {
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }
}
