/*
 * Packs a thermal-desorber method into one binary packet and unpacks it again. Serialize lists
 * every property once, with a getter for writing and a setter for reading, so the order of its
 * calls fixes the layout. Fields use several encodings: single bytes, 0/1 flags, tenths, two-byte
 * values built with BitConverter, three-byte counts, and a lookup for heating speed held in the
 * nested converter. After a read through a ReaderWrapper, the Updated event tells listeners the
 * whole packet has been refreshed.
 */
namespace Welnovel.Panel.PM2
{
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;
    using System;
    using System.ComponentModel;
    using System.Linq;

    public class ThermoDesorberMethodPacket : NotifyPropertyChanged, IPacket<byte>, INotifyPropertyChanged, IBinarySerializable
    {
        private const byte Id = 0x98;

        /// <summary>
        /// Computed once at type initialisation from Length() of a default instance, so it follows
        /// the layout below.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => (new ThermoDesorberMethodPacket()).Length()).Value;

        private byte _channel;
        private byte _methodNumber;
        private byte _injectionsCount;
        private double _tapTemperature;
        private double _transferLineTemperature;
        private TdsGasType _gasType;
        private TdsGasType _blowingGasType;
        private bool _waitDesorbtion;
        private bool _waitForReady;
        private double _impermeability;
        private bool _zummer;
        private bool _saveConfig;
        private double _tubeTempPreparing;
        private double _trapTempLow;
        private double _gasPressure;
        private int _stabTime;
        private double _tubeTempDesorbtion;
        private double _desorbtionFlow;
        private int _desorbtionTime;
        private double _trapTempHigh;
        private byte _heatingSpeed;
        private int _heatingTime;
        private double _tubeTempCleaning;
        private double _cleaningFlow;
        private int _cleaningtime;
        private int _waitingTime;

        public void Serialize(Wrapper wrapper)
        {
            // Changing the order or width of any call below moves every field that follows it in
            // the packet.
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsByte(() => MethodNumber, b => MethodNumber = b);
            wrapper.AsByte(() => InjectionsCount, b => InjectionsCount = b);
            wrapper.AsByte(() => TapTemperature, b => TapTemperature = b);
            wrapper.AsByte(() => TransferLineTemperature, b => TransferLineTemperature = b);
            wrapper.AsByte(() => GasType, type => GasType = type);
            wrapper.AsByte(() => BlowingGasType, type => BlowingGasType = type);
            // Flags go out as 1 or 0, and any non-zero byte reads back as true.
            wrapper.AsByte(() => WaitDesorbtion ? 1 : 0, i => WaitDesorbtion = i > 0);
            wrapper.AsByte(() => WaitForReady ? 1 : 0, i => WaitForReady = i > 0);
            // Impermeability is held in tenths within one byte: 2.5 is written as 25.
            wrapper.AsByte(() => Impermeability * 10, b => Impermeability = b / 10);
            wrapper.AsByte(() => Zummer ? 1 : 0, i => Zummer = i > 0);
            wrapper.AsByte(() => SaveConfig ? 1 : 0, i => SaveConfig = i > 0);
            // Two-byte fields use BitConverter, so byte order follows the machine's endianness,
            // and the ushort cast drops any fraction: 120.7 is sent as 120.
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)TubeTempPreparing), bytes => TubeTempPreparing = BitConverter.ToUInt16(bytes, 0));
            // The low trap temperature is signed: it is truncated to int, narrowed to sbyte and
            // sent as its raw byte, so -30 goes out as 226, and reading 226 back through the sbyte
            // cast gives -30 again; only -128 to 127 fit.
            wrapper.AsByte(() => (byte)(sbyte)(int)TrapTempLow, d => { int a = d; TrapTempLow = (sbyte)a; });
            // Pressure is held in tenths over two bytes; dividing by 10.0 keeps the fraction, so
            // 1.5 is sent as 15 and read back as 1.5.
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)(GasPressure * 10)), bytes => GasPressure = BitConverter.ToUInt16(bytes, 0) / 10.0);
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)StabTime), bytes => StabTime = BitConverter.ToUInt16(bytes, 0));
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)TubeTempDesorbtion), bytes => TubeTempDesorbtion = BitConverter.ToUInt16(bytes, 0));
            // Flows are passed to AsByte unscaled, unlike the tenths used for pressure.
            wrapper.AsByte(() => DesorbtionFlow, d => DesorbtionFlow = d);
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)DesorbtionTime), bytes => DesorbtionTime = BitConverter.ToUInt16(bytes, 0));
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)TrapTempHigh), bytes => TrapTempHigh = BitConverter.ToUInt16(bytes, 0));
            // HeatingSpeed holds a position in the converter's list, not a speed; the device sees
            // the listed value.
            wrapper.AsByte(() => HeatingSpeedConverter.ConvertToDeviceItems(HeatingSpeed), b => HeatingSpeed = HeatingSpeedConverter.ConvertToPanelItems(b));
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)HeatingTime), bytes => HeatingTime = BitConverter.ToUInt16(bytes, 0));
            wrapper.AsBytes(2, () => BitConverter.GetBytes((ushort)TubeTempCleaning), bytes => TubeTempCleaning = BitConverter.ToUInt16(bytes, 0));
            wrapper.AsByte(() => CleaningFlow, d => CleaningFlow = d);
            // Three-byte fields keep the first three of the four bytes from BitConverter and add a
            // zero byte when reading. On a little-endian machine, 70000 becomes 70 11 01 in hex
            // and reads back as 70000; only 0 to 16,777,215 come back unchanged.
            wrapper.AsBytes(3, () => BitConverter.GetBytes(Cleaningtime).Take(3).ToArray(), bytes => Cleaningtime = BitConverter.ToInt32(bytes.Concat(new byte[1]).ToArray(), 0));
            wrapper.AsBytes(3, () => BitConverter.GetBytes(WaitingTime).Take(3).ToArray(), bytes => WaitingTime = BitConverter.ToInt32(bytes.Concat(new byte[1]).ToArray(), 0));
            // Raised after the last field, so subscribers never see a partly read method.
            if (wrapper is ReaderWrapper && Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public byte MethodNumber { get { return _methodNumber; } set { SetProperty(ref _methodNumber, value); } }
        public byte InjectionsCount { get { return _injectionsCount; } set { SetProperty(ref _injectionsCount, value); } }
        public double TapTemperature { get { return _tapTemperature; } set { SetProperty(ref _tapTemperature, value); } }
        public double TransferLineTemperature { get { return _transferLineTemperature; } set { SetProperty(ref _transferLineTemperature, value); } }
        public TdsGasType GasType { get { return _gasType; } set { SetProperty(ref _gasType, value); } }
        public TdsGasType BlowingGasType { get { return _blowingGasType; } set { SetProperty(ref _blowingGasType, value); } }
        public bool WaitDesorbtion { get { return _waitDesorbtion; } set { SetProperty(ref _waitDesorbtion, value); } }
        public bool WaitForReady { get { return _waitForReady; } set { SetProperty(ref _waitForReady, value); } }
        public double Impermeability { get { return _impermeability; } set { SetProperty(ref _impermeability, value); } }
        public bool Zummer { get { return _zummer; } set { SetProperty(ref _zummer, value); } }
        public bool SaveConfig { get { return _saveConfig; } set { SetProperty(ref _saveConfig, value); } }
        public double TubeTempPreparing { get { return _tubeTempPreparing; } set { SetProperty(ref _tubeTempPreparing, value); } }
        public double TrapTempLow { get { return _trapTempLow; } set { SetProperty(ref _trapTempLow, value); } }
        public double GasPressure { get { return _gasPressure; } set { SetProperty(ref _gasPressure, value); } }
        public int StabTime { get { return _stabTime; } set { SetProperty(ref _stabTime, value); } }
        public double TubeTempDesorbtion { get { return _tubeTempDesorbtion; } set { SetProperty(ref _tubeTempDesorbtion, value); } }
        public double DesorbtionFlow { get { return _desorbtionFlow; } set { SetProperty(ref _desorbtionFlow, value); } }
        public int DesorbtionTime { get { return _desorbtionTime; } set { SetProperty(ref _desorbtionTime, value); } }
        public double TrapTempHigh { get { return _trapTempHigh; } set { SetProperty(ref _trapTempHigh, value); } }
        public byte HeatingSpeed { get { return _heatingSpeed; } set { SetProperty(ref _heatingSpeed, value); } }
        public int HeatingTime { get { return _heatingTime; } set { SetProperty(ref _heatingTime, value); } }
        public double TubeTempCleaning { get { return _tubeTempCleaning; } set { SetProperty(ref _tubeTempCleaning, value); } }
        public double CleaningFlow { get { return _cleaningFlow; } set { SetProperty(ref _cleaningFlow, value); } }
        public int Cleaningtime { get { return _cleaningtime; } set { SetProperty(ref _cleaningtime, value); } }
        public int WaitingTime { get { return _waitingTime; } set { SetProperty(ref _waitingTime, value); } }

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;

        /// <summary>
        /// Maps between a control's list position and the heating speed the device expects, using
        /// the fixed list below for both directions.
        /// </summary>
        private static class HeatingSpeedConverter
        {
            /// <summary>
            /// Position in this list is the panel value and the element is the device value: index
            /// 2 means 15.
            /// </summary>
            private static readonly System.Collections.Generic.List<byte> _speeds = new System.Collections.Generic.List<byte> { 5, 10, 15, 20 };

            /// <summary>
            /// Преобразует из значения от Control'а в значение для прибора.
            /// </summary>
            /// <param name="value">Значение от Control'а.</param>
            /// <returns>Значение для прибора.</returns>
            public static byte ConvertToDeviceItems(byte value)
            {
                // Any position past the end, such as 4, is sent as 0.
                if (value >= _speeds.Count) return 0;
                return _speeds[value];
            }

            /// <summary>
            /// Преобразует из значения от прибора в значение для Control'а.
            /// </summary>
            /// <param name="value">Значение от прибора.</param>
            /// <returns>Значение для Control'а.</returns>
            public static byte ConvertToPanelItems(byte value)
            {
                // A device value not in the list, including the 0 sent for an out-of-range
                // position, gives IndexOf -1, which the byte cast turns into 255.
                return (byte)_speeds.IndexOf(value);
            }
        }
    }
}
