/*
 * Holds one channel's analysis parameters and converts them to and from a binary packet through
 * one Serialize routine used for both reading and writing. Channel leads the layout so
 * SelectPacket can peek it and pick the per-channel instance. The other fields follow in fixed
 * order as two-byte values. After a read, the class raises Updated through its own overridable
 * RaiseUpdated rather than the shared helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class DagPacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        private const byte Id = 131;
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // The order here is InjectionsNumber, then Temperature. DagStatePacket uses the
            // reverse order, so the two layouts are not interchangeable.
            wrapper.AsUInt16(() => InjectionsNumber, obj => InjectionsNumber = obj);
            // Temperature travels in tenths, so 36.5 is sent as 365. The 0 to 50 range tops out at
            // 500.
            wrapper.AsUInt16(() => Temperature*10.0, d => Temperature = d/10.0);
            // Both times are passed with no scale factor, unlike Temperature.
            wrapper.AsUInt16(() => SamplingTime, d => SamplingTime = d);
            wrapper.AsUInt16(() => AnalysisTime, d => AnalysisTime = d);
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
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

        private ushort _injectionsNumber;
        /// <summary>
        /// 进样样品个数
        /// </summary>
        [Range(0, 8)]
        [Group("分析参数")]
        public ushort InjectionsNumber
        {
            get
            {
                return _injectionsNumber;
            }
            set
            {
                SetProperty(ref _injectionsNumber, value, nameof(InjectionsNumber));
            }
        }

        private double _temperature;
        /// <summary>
        /// 温度
        /// </summary>
        [Range(0, 50)]
        [Group("分析参数")]
        public double Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                SetProperty(ref _temperature, value, nameof(Temperature));
            }
        }

        private double _samplingTime;
        /// <summary>
        /// 采样时间
        /// </summary>
        [Range(0, 120)]
        [Group("分析参数")]
        public double SamplingTime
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

        private double _analysisTime;
        /// <summary>
        /// 分析时间
        /// </summary>
        [Range(0, 240)]
        [Group("分析参数")]
        public double AnalysisTime
        {
            get
            {
                return _analysisTime;
            }
            set
            {
                SetProperty(ref _analysisTime, value, nameof(AnalysisTime));
            }
        }

        byte IPacket<byte>.Id => Id;

        /// <summary>
        /// Measured once from a default instance during static initialization. All fields are
        /// fixed-width wrapper calls, so the length does not depend on the values.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new DagPacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        public event EventHandler Updated;

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            byte channel = 0;
            wrapper.AsByte(() => channel, v => channel = v);
            // Rewinds the peeked byte so the selected packet reads Channel itself.
            wrapper.Back(1);

            // Returns null if no DagPacket has the channel, and the first match when there are
            // duplicates.
            return source.OfType<DagPacket>().FirstOrDefault(p => p.Channel == channel);
        }

        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as DagPacket;
            // Only type and Channel are compared; analysis values are ignored.
            return another != null && another.Channel == Channel;
        }

        /// <summary>
        /// Copying the delegate to a local before the null check means a handler removed on another
        /// thread between the check and the call cannot cause a null reference. Derived classes can
        /// override this to add work around the notification.
        /// </summary>
        protected virtual void RaiseUpdated()
        {
            EventHandler handler = Updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
