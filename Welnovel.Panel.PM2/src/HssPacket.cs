/*
 * Holds one channel's parameters and moves them to and from a binary packet with one Serialize
 * routine shared by reading and writing. Channel is the leading byte, which lets SelectPacket peek
 * it and choose the per-channel instance. Every other field follows as a two-byte value in fixed
 * order. Temperatures and pressures travel in tenths while counts and times go unscaled, and
 * PacketHelper raises Updated once a read has filled every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class HssPacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        private const byte Id = 133;
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // InjectionsCount is passed unscaled; its range of 0 to 10 is far inside two bytes.
            wrapper.AsUInt16(() => InjectionsCount, obj => InjectionsCount = obj);
            // ProbeTemp, TapTemp and both pressures are sent in tenths: 80.0 as 800, 200.0 as 2000
            // and 40.0 as 400, all inside the unsigned 16-bit limit.
            wrapper.AsUInt16(() => ProbeTemp*10.0, d => ProbeTemp = d/10.0);
            // BlowingTime and SamplingTime are int properties sent as two-byte values with no
            // scaling. Their ranges of 0 to 60 and 0 to 120 fit easily.
            wrapper.AsUInt16(() => BlowingTime, obj => BlowingTime = obj);
            wrapper.AsUInt16(() => TapTemp*10.0, d => TapTemp = d/10.0);
            wrapper.AsUInt16(() => SamplingTime, obj => SamplingTime = obj);
            // Pressure1 and Pressure2 must stay in this order; the receiver tells them apart only
            // by position.
            wrapper.AsUInt16(() => Pressure1*10.0, d => Pressure1 = d/10.0);
            wrapper.AsUInt16(() => Pressure2*10.0, d => Pressure2 = d/10.0);
            // Only a read raises Updated, and only after the last field is set.
            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(Updated, this);
            }
        }

        private byte _channel;
        /// <summary>
        /// 通道
        /// </summary>
        [Group("通道")]
        public byte Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                SetProperty(ref _channel, value, nameof(Channel));
            }
        }

        private ushort _injectionsCount;
        /// <summary>
        /// 每瓶进样次数
        /// </summary>
        [Range(0, 10)]
        [Group("吹扫参数")]
        public ushort InjectionsCount
        {
            get
            {
                return _injectionsCount;
            }
            set
            {
                SetProperty(ref _injectionsCount, value, nameof(InjectionsCount));
            }
        }

        private double _probeTemp;
        /// <summary>
        /// 吹针温度
        /// </summary>
        [Range(0, 80)]
        [Group("吹扫参数")]
        public double ProbeTemp
        {
            get
            {
                return _probeTemp;
            }
            set
            {
                SetProperty(ref _probeTemp, value, nameof(ProbeTemp));
            }
        }

        private int _blowingTime;
        /// <summary>
        /// 吹扫时间
        /// </summary>
        [Range(0, 60)]
        [Group("吹扫参数")]
        public int BlowingTime
        {
            get
            {
                return _blowingTime;
            }
            set
            {
                SetProperty(ref _blowingTime, value, nameof(BlowingTime));
            }
        }

        private double _tapTemp;
        /// <summary>
        /// 导管温度
        /// </summary>
        [Range(0, 200)]
        [Group("吹扫参数")]
        public double TapTemp
        {
            get
            {
                return _tapTemp;
            }
            set
            {
                SetProperty(ref _tapTemp, value, nameof(TapTemp));
            }
        }

        private int _samplingTime;
        /// <summary>
        /// 采样时间
        /// </summary>
        [Range(0, 120)]
        [Group("吹扫参数")]
        public int SamplingTime
        {
            get
            {
                return _samplingTime;
            }
            set
            {
                SetProperty(ref _samplingTime, value, nameof(SamplingTime));
            }
        }

        private double _pressure1;
        /// <summary>
        /// 正压值
        /// </summary>
        [Range(0, 40)]
        [Group("吹扫参数")]
        public double Pressure1
        {
            get
            {
                return _pressure1;
            }
            set
            {
                SetProperty(ref _pressure1, value, nameof(Pressure1));
            }
        }

        private double _pressure2;
        /// <summary>
        /// 负压值
        /// </summary>
        [Range(0, 40)]
        [Group("吹扫参数")]
        public double Pressure2
        {
            get
            {
                return _pressure2;
            }
            set
            {
                SetProperty(ref _pressure2, value, nameof(Pressure2));
            }
        }

        byte IPacket<byte>.Id => Id;

        /// <summary>
        /// Computed once at static initialization from a default instance. Fixed-width fields make
        /// the length independent of the values.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new HssPacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        public event EventHandler Updated;

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            byte channel = 0;
            wrapper.AsByte(() => channel, v => channel = v);
            // Rewinds so the chosen packet's Serialize reads Channel from the first byte.
            wrapper.Back(1);

            // Returns null for an unknown channel, and the first match if several share one.
            return source.OfType<HssPacket>().FirstOrDefault(p => p.Channel == channel);
        }

        /// <summary>
        /// Matches by type and Channel only. The early return covers null and arguments that are
        /// not HssPacket.
        /// </summary>
        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as HssPacket;
            if (another == null)
            {
                return false;
            }

            return another.Channel == Channel;
        }
    }
}
