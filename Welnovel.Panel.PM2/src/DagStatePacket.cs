/*
 * Carries the temperature and number of injected samples that one channel reports, read or written
 * by one Serialize routine whose fixed call order is the byte layout. Channel comes first so
 * SelectPacket can route an incoming payload to the matching instance. Updated is raised only
 * after a read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class DagStatePacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        private const byte Id = 132;
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperature here comes before InjectionsNumber, the reverse of DagPacket. It is
            // carried in tenths in two bytes, so a received 250 becomes 25.0.
            wrapper.AsUInt16(() => Temperature*10.0, d => Temperature = d/10.0);
            wrapper.AsUInt16(() => InjectionsNumber, obj => InjectionsNumber = obj);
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

        /// <summary>
        /// The status fields are ReadOnly(true), so editors that honor System.ComponentModel's
        /// attribute do not allow editing them.
        /// </summary>
        private double _temperature;
        /// <summary>
        /// 通道状态：温度
        /// </summary>
        [ReadOnly(true)]
        [Group("通道状态")]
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

        private ushort _injectionsNumber;
        /// <summary>
        /// 通道状态：已进样样品个数
        /// </summary>
        [ReadOnly(true)]
        [Group("通道状态")]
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

        byte IPacket<byte>.Id => Id;

        private static readonly byte MaxLength = new Lazy<byte>(() => new DagStatePacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        public event EventHandler Updated;

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            byte channel = 0;
            wrapper.AsByte(() => channel, v => channel = v);
            // Steps back over the peeked channel so Serialize reads from the start.
            wrapper.Back(1);

            return source.OfType<DagStatePacket>().FirstOrDefault(p => p.Channel == channel);
        }

        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as DagStatePacket;
            // Same type and channel means the same slot. Temperature and count are ignored, and
            // null gives false.
            return another != null && another.Channel == Channel;
        }

        /// <summary>
        /// Copying the delegate to a local keeps a concurrent unsubscribe between the check and the
        /// call from causing a null reference.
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
