/*
 * Carries the status reported for one channel, the current vial number and the count of injections
 * made, and reads or writes it through one Serialize routine for both directions. Channel is
 * written first so SelectPacket can peek it and route an incoming payload to that channel's
 * instance. Updated is raised only after a read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public class AsStatePacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IBinarySerializable
    {
        private const byte Id = 130;
        /// <summary>
        /// Three byte fields in fixed order: channel, vial number, injection count. Changing the
        /// order changes the wire layout.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsByte(() => VialNumber, b => VialNumber = b);
            wrapper.AsByte(() => InjectionsCount, b => InjectionsCount = b);
            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(Updated, this);
            }
        }

        byte IPacket<byte>.Id => Id;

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
        /// The status values carry ReadOnly(true) from System.ComponentModel, so editors that honor
        /// that attribute show them without allowing edits.
        /// </summary>
        private byte _vialNumber;
        /// <summary>
        /// 样品瓶号
        /// </summary>
        [ReadOnly(true)]
        [Group("通道状态")]
        public byte VialNumber
        {
            get
            {
                return _vialNumber;
            }
            set
            {
                SetProperty(ref _vialNumber, value, nameof(VialNumber));
            }
        }

        private byte _injectionsCount;
        /// <summary>
        /// 样品已进样次数
        /// </summary>
        [ReadOnly(true)]
        [Group("通道状态")]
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

        private static readonly byte MaxLength = new Lazy<byte>(() => new AsStatePacket().Length()).Value;
        byte IPacket<byte>.MaxLength => MaxLength;

        public event EventHandler Updated;

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            byte channel = 0;
            wrapper.AsByte(() => channel, v => channel = v);
            // Rewinds the peeked channel byte so Serialize starts from Channel.
            wrapper.Back(1);

            // Returns null when no state packet has this channel; when several share it, the first
            // match wins.
            return source.OfType<AsStatePacket>().FirstOrDefault(p => p.Channel == channel);
        }

        public bool IsEqualsWith(IPacket<byte> packet)
        {
            var another = packet as AsStatePacket;
            // Matching ignores vial number and count; only type and Channel decide it.
            return another != null && another.Channel == Channel;
        }
    }
}
