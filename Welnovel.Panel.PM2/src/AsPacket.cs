/*
 * Holds one channel's injection parameters as bindable properties and converts them to and from a
 * binary packet through one Serialize routine that serves both directions. Serialize walks a
 * Wrapper through the fields in a fixed order. When the wrapper is a ReaderWrapper, the setters
 * receive the decoded values and Updated is raised at the end. Volumes travel as scaled integers,
 * in tenths in one byte or in hundredths in two bytes, so each Range attribute matches what its
 * slot can hold. SelectPacket and IsEqualsWith match packets by Channel alone, which is why
 * Channel is the first field in the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class AsPacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        /// <summary>
        /// Packet type identifier, reachable only through the explicit IPacket&lt;byte&gt;.Id
        /// implementation below.
        /// </summary>
        private const byte Id = 129;
        /// <summary>
        /// The sequence of wrapper calls is the byte layout. Reordering, adding or removing a call
        /// shifts every later field and breaks agreement with the other end, and because reading
        /// and writing share this code, both directions change together.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            // Channel must stay first, because SelectPacket peeks exactly one byte at the start of
            // the payload to find the matching instance.
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsByte(() => FirstVial, b => FirstVial = b);
            wrapper.AsByte(() => LastVial, b => LastVial = b);
            // Volume is sent in tenths in one byte: 2.3 becomes 23 on write, and a received 23
            // becomes 2.3 on read. The byte ceiling of 255 is why the property range stops at
            // 25.5.
            wrapper.AsByte(() => Volume*10.0, d => Volume = d/10.0);
            wrapper.AsByte(() => FillSpeed, b => FillSpeed = b);
            wrapper.AsByte(() => InputSpeed, b => InputSpeed = b);
            wrapper.AsByte(() => RinseTime, b => RinseTime = b);
            wrapper.AsByte(() => InjectionTime, b => InjectionTime = b);
            wrapper.AsByte(() => PumpingCount, b => PumpingCount = b);
            wrapper.AsByte(() => InjectionsCount, b => InjectionsCount = b);
            // The air, solvent and liner volumes use the same one-byte tenths encoding as Volume.
            wrapper.AsByte(() => TopAirVolume*10.0, d => TopAirVolume = d/10.0);
            wrapper.AsByte(() => SolventVolume*10.0, d => SolventVolume = d/10.0);
            wrapper.AsByte(() => MiddleAirVolume*10.0, d => MiddleAirVolume = d/10.0);
            wrapper.AsByte(() => BottomAirVolume*10.0, d => BottomAirVolume = d/10.0);
            wrapper.AsByte(() => RinsePumpingCount, b => RinsePumpingCount = b);
            wrapper.AsByte(() => RinseLinerVolume*10.0, d => RinseLinerVolume = d/10.0);
            // SyringeType is passed through as a raw byte with no scaling.
            wrapper.AsByte(() => SyringeType, b => SyringeType = b);
            // The Ex volumes use two bytes in hundredths, so 12.34 becomes 1234. Their upper range
            // of 600 gives 60000, which stays under the 65535 limit of an unsigned 16-bit value,
            // and the 0.01 step matches this resolution.
            wrapper.AsUInt16(() => VolumeEx*100.0, d => VolumeEx = d/100.0);
            wrapper.AsUInt16(() => TopAirVolumeEx*100.0, d => TopAirVolumeEx = d/100.0);
            wrapper.AsUInt16(() => SolventVolumeEx*100.0, d => SolventVolumeEx = d/100.0);
            wrapper.AsUInt16(() => MiddleAirVolumeEx*100.0, d => MiddleAirVolumeEx = d/100.0);
            wrapper.AsUInt16(() => BottomAirVolumeEx*100.0, d => BottomAirVolumeEx = d/100.0);
            wrapper.AsUInt16(() => RinseLinerVolumeEx*100.0, d => RinseLinerVolumeEx = d/100.0);
            // Updated fires only after a read, once every field has been assigned, so handlers see
            // the whole new set. Writing a packet raises nothing.
            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(Updated, this);
            }
        }

        /// <summary>
        /// The explicit implementation keeps the constant off the class's public surface; callers
        /// reach it only through IPacket&lt;byte&gt;.
        /// </summary>
        byte IPacket<byte>.Id => Id;

        /// <summary>
        /// Each property below keeps its value in a backing field and assigns it through
        /// SetProperty from the NotifyPropertyChanged base. Group attributes assign each property
        /// to a named group.
        /// </summary>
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

        private byte _firstVial;
        /// <summary>
        /// 首个样品瓶号
        /// </summary>
        [Group("样品参数")]
        public byte FirstVial
        {
            get
            {
                return _firstVial;
            }
            set
            {
                SetProperty(ref _firstVial, value, nameof(FirstVial));
            }
        }

        private byte _lastVial;
        /// <summary>
        /// 末尾样品瓶号
        /// </summary>
        [Group("样品参数")]
        public byte LastVial
        {
            get
            {
                return _lastVial;
            }
            set
            {
                SetProperty(ref _lastVial, value, nameof(LastVial));
            }
        }

        /// <summary>
        /// The range of 0 to 25.5 is the largest span the one-byte tenths encoding in Serialize can
        /// carry.
        /// </summary>
        private double _volume;
        /// <summary>
        /// 进样体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("样品参数")]
        public double Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                SetProperty(ref _volume, value, nameof(Volume));
            }
        }

        /// <summary>
        /// FillSpeed and the byte fields after it, through InjectionsCount, are sent unscaled, so
        /// their 0 to 255 range is exactly the byte range.
        /// </summary>
        private byte _fillSpeed;
        /// <summary>
        /// 柱塞抽样速度
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte FillSpeed
        {
            get
            {
                return _fillSpeed;
            }
            set
            {
                SetProperty(ref _fillSpeed, value, nameof(FillSpeed));
            }
        }

        private byte _inputSpeed;
        /// <summary>
        /// 进样速度
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte InputSpeed
        {
            get
            {
                return _inputSpeed;
            }
            set
            {
                SetProperty(ref _inputSpeed, value, nameof(InputSpeed));
            }
        }

        private byte _rinseTime;
        /// <summary>
        /// 清洗进样针时间
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte RinseTime
        {
            get
            {
                return _rinseTime;
            }
            set
            {
                SetProperty(ref _rinseTime, value, nameof(RinseTime));
            }
        }

        private byte _injectionTime;
        /// <summary>
        /// 样品滞留时间
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte InjectionTime
        {
            get
            {
                return _injectionTime;
            }
            set
            {
                SetProperty(ref _injectionTime, value, nameof(InjectionTime));
            }
        }

        private byte _pumpingCount;
        /// <summary>
        /// 样品预抽洗次数
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte PumpingCount
        {
            get
            {
                return _pumpingCount;
            }
            set
            {
                SetProperty(ref _pumpingCount, value, nameof(PumpingCount));
            }
        }

        private byte _injectionsCount;
        /// <summary>
        /// 每个样品瓶进样次数
        /// </summary>
        [Range(0, 255)]
        [Group("样品参数")]
        public byte InjectionsCount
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

        private double _topAirVolume;
        /// <summary>
        /// 进样包气液体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("进样参数")]
        public double TopAirVolume
        {
            get
            {
                return _topAirVolume;
            }
            set
            {
                SetProperty(ref _topAirVolume, value, nameof(TopAirVolume));
            }
        }

        private double _solventVolume;
        /// <summary>
        /// 溶剂体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("进样参数")]
        public double SolventVolume
        {
            get
            {
                return _solventVolume;
            }
            set
            {
                SetProperty(ref _solventVolume, value, nameof(SolventVolume));
            }
        }

        private double _middleAirVolume;
        /// <summary>
        /// 液样之间气液体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("进样参数")]
        public double MiddleAirVolume
        {
            get
            {
                return _middleAirVolume;
            }
            set
            {
                SetProperty(ref _middleAirVolume, value, nameof(MiddleAirVolume));
            }
        }

        private double _bottomAirVolume;
        /// <summary>
        /// 样品尾端气液体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("进样参数")]
        public double BottomAirVolume
        {
            get
            {
                return _bottomAirVolume;
            }
            set
            {
                SetProperty(ref _bottomAirVolume, value, nameof(BottomAirVolume));
            }
        }

        private byte _rinsePumpingCount;
        /// <summary>
        /// 进样针清洗转移重填次数
        /// </summary>
        [Range(0, 255)]
        [Group("进样参数")]
        public byte RinsePumpingCount
        {
            get
            {
                return _rinsePumpingCount;
            }
            set
            {
                SetProperty(ref _rinsePumpingCount, value, nameof(RinsePumpingCount));
            }
        }

        private double _rinseLinerVolume;
        /// <summary>
        /// 进样针与进样阀之间溶液体积
        /// </summary>
        [Range(0, 25.5)]
        [Group("进样参数")]
        public double RinseLinerVolume
        {
            get
            {
                return _rinseLinerVolume;
            }
            set
            {
                SetProperty(ref _rinseLinerVolume, value, nameof(RinseLinerVolume));
            }
        }

        private byte _syringeType;
        /// <summary>
        /// 进样针类型
        /// </summary>
        [Range(0, 255)]
        [Group("进样参数")]
        public byte SyringeType
        {
            get
            {
                return _syringeType;
            }
            set
            {
                SetProperty(ref _syringeType, value, nameof(SyringeType));
            }
        }

        /// <summary>
        /// The range of 0 to 600 with a step of 0.01 matches the two-byte hundredths encoding in
        /// Serialize, where 600.00 is sent as 60000.
        /// </summary>
        private double _volumeEx;
        /// <summary>
        /// 小体积进样体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double VolumeEx
        {
            get
            {
                return _volumeEx;
            }
            set
            {
                SetProperty(ref _volumeEx, value, nameof(VolumeEx));
            }
        }

        private double _topAirVolumeEx;
        /// <summary>
        /// 小体积进样包气液体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double TopAirVolumeEx
        {
            get
            {
                return _topAirVolumeEx;
            }
            set
            {
                SetProperty(ref _topAirVolumeEx, value, nameof(TopAirVolumeEx));
            }
        }

        private double _solventVolumeEx;
        /// <summary>
        /// 小体积进样溶剂体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double SolventVolumeEx
        {
            get
            {
                return _solventVolumeEx;
            }
            set
            {
                SetProperty(ref _solventVolumeEx, value, nameof(SolventVolumeEx));
            }
        }

        private double _middleAirVolumeEx;
        /// <summary>
        /// 小体积进样液样之间气液体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double MiddleAirVolumeEx
        {
            get
            {
                return _middleAirVolumeEx;
            }
            set
            {
                SetProperty(ref _middleAirVolumeEx, value, nameof(MiddleAirVolumeEx));
            }
        }

        private double _bottomAirVolumeEx;
        /// <summary>
        /// 小体积进样样品尾端气液体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double BottomAirVolumeEx
        {
            get
            {
                return _bottomAirVolumeEx;
            }
            set
            {
                SetProperty(ref _bottomAirVolumeEx, value, nameof(BottomAirVolumeEx));
            }
        }

        private double _rinseLinerVolumeEx;
        /// <summary>
        /// 小体积进样进样针与进样阀之间溶液体积
        /// </summary>
        [Range(0, 600)]
        [Step(0.01)]
        [Group("小体积进样参数")]
        public double RinseLinerVolumeEx
        {
            get
            {
                return _rinseLinerVolumeEx;
            }
            set
            {
                SetProperty(ref _rinseLinerVolumeEx, value, nameof(RinseLinerVolumeEx));
            }
        }

        /// <summary>
        /// Packet size is measured once from a default instance via Length(). Because the Lazy is
        /// read at once, this happens during the class's static initialization. Every field goes
        /// through AsByte or AsUInt16, so the length does not depend on the values held.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new AsPacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        /// <summary>
        /// Raised after Serialize has read a packet into this instance.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Picks, from the known packets, the AsPacket whose Channel equals the channel byte at the
        /// wrapper's current position, so an incoming payload reaches the right per-channel object.
        /// Returns null when no instance has that channel, and the first one when several do. Other
        /// packet types in source are ignored.
        /// </summary>
        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            byte channel = 0;
            // A local serves as the target, so peeking the channel byte changes no packet.
            wrapper.AsByte(() => channel, v => channel = v);
            // Steps back over the byte just read, leaving the position at the start of the payload
            // so the chosen packet's Serialize reads Channel again in order.
            wrapper.Back(1);

            return source.OfType<AsPacket>().FirstOrDefault(p => p.Channel == channel);
        }

        /// <summary>
        /// Two packets count as the same slot when the other is an AsPacket with the same Channel.
        /// Parameter values are not compared, and null or another packet type gives false.
        /// </summary>
        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as AsPacket;
            return another != null && another.Channel == Channel;
        }
    }
}
