namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    /// <summary>
    /// State of the taps block on one periphery channel: which parts it has (TapsConfig) and the
    /// measured heater temperatures. Id and field layout are this project's own (the first commit
    /// gives neither); the PM2 device stand-in uses the same.
    /// </summary>
    public class TapsStatePacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const byte Id = 0x88;

        /// <summary>
        /// Length of a default instance, computed once for the type.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new TapsStatePacket().Length()).Value;

        private byte _channel;
        private TapsConfig _tapsConfig;
        private double _samplingValveTemperature;
        private double _switchingValveTemperature;
        private double _methanizerTemperature;

        /// <summary>
        /// Wire order is channel, config, then the three temperatures. MaxLength is taken from this
        /// layout.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // TapsConfig travels as its numeric value in 16 bits.
            wrapper.AsUInt16(() => (int)TapsConfig, d => TapsConfig = (TapsConfig)d);
            // Temperatures are scaled by 10 for the UInt16 field: 120.5 is written as 1205.
            wrapper.AsUInt16(() => SamplingValveTemperature * 10, d => SamplingValveTemperature = d / 10);
            wrapper.AsUInt16(() => SwitchingValveTemperature * 10, d => SwitchingValveTemperature = d / 10);
            wrapper.AsUInt16(() => MethanizerTemperature * 10, d => MethanizerTemperature = d / 10);
            // Raised only after a read, once every field is set.
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public TapsConfig TapsConfig { get { return _tapsConfig; } set { SetProperty(ref _tapsConfig, value); } }
        public double SamplingValveTemperature { get { return _samplingValveTemperature; } set { SetProperty(ref _samplingValveTemperature, value); } }
        public double SwitchingValveTemperature { get { return _switchingValveTemperature; } set { SetProperty(ref _switchingValveTemperature, value); } }
        public double MethanizerTemperature { get { return _methanizerTemperature; } set { SetProperty(ref _methanizerTemperature, value); } }

        byte IPacket<byte>.Id { get { return Id; } }

        byte IPacket<byte>.MaxLength { get { return MaxLength; } }

        public event EventHandler Updated;
    }
}
