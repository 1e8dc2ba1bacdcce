using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    /// <summary>
    /// State message for one headspace sampler channel, the counterpart of HssPacket. Id and field
    /// layout are this project's own (the first commit gives neither); the PM2 device stand-in
    /// uses the same.
    /// </summary>
    public class HssStatePacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        private const byte Id = 134;

        /// <summary>
        /// One method both writes and reads the packet, so the field order here is the wire order
        /// in both directions.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            // Channel stays first because SelectPacket peeks at it.
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperatures and pressures travel as tenths in UInt16 fields: 65.3 is written as 653
            // and read back as 65.3.
            wrapper.AsUInt16(() => ProbeTemp * 10.0, d => ProbeTemp = d / 10.0);
            wrapper.AsUInt16(() => TapTemp * 10.0, d => TapTemp = d / 10.0);
            wrapper.AsUInt16(() => ProcessedInjectionsCount, obj => ProcessedInjectionsCount = obj);
            wrapper.AsUInt16(() => Pressure1 * 10.0, d => Pressure1 = d / 10.0);
            wrapper.AsUInt16(() => Pressure2 * 10.0, d => Pressure2 = d / 10.0);
            // Raised only after a read, once every field is set, so handlers see a whole packet.
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        private byte _channel;
        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value, nameof(Channel)); } }

        private double _probeTemp;
        public double ProbeTemp { get { return _probeTemp; } set { SetProperty(ref _probeTemp, value, nameof(ProbeTemp)); } }

        private double _tapTemp;
        public double TapTemp { get { return _tapTemp; } set { SetProperty(ref _tapTemp, value, nameof(TapTemp)); } }

        private int _processedInjectionsCount;
        public int ProcessedInjectionsCount { get { return _processedInjectionsCount; } set { SetProperty(ref _processedInjectionsCount, value, nameof(ProcessedInjectionsCount)); } }

        private double _pressure1;
        public double Pressure1 { get { return _pressure1; } set { SetProperty(ref _pressure1, value, nameof(Pressure1)); } }

        private double _pressure2;
        public double Pressure2 { get { return _pressure2; } set { SetProperty(ref _pressure2, value, nameof(Pressure2)); } }

        byte IPacket<byte>.Id => Id;

        /// <summary>
        /// Length of a default instance, computed once. No field has a variable length, so this
        /// holds for every packet.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new HssStatePacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        public event EventHandler Updated;

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            // Peeks at the first byte, which is the channel.
            byte channel = 0;
            wrapper.AsByte(() => channel, v => channel = v);
            // Steps back so that the chosen packet's Serialize starts at the channel byte again.
            wrapper.Back(1);
            // Null when no packet in source has this channel.
            return source.OfType<HssStatePacket>().FirstOrDefault(p => p.Channel == channel);
        }

        /// <summary>
        /// Packets match by channel alone; the measured values are ignored.
        /// </summary>
        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as HssStatePacket;
            return another != null && another.Channel == Channel;
        }
    }
}
