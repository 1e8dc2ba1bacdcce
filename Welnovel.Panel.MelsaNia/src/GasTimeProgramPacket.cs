/*
 * Carries only a gas channel, as a GasChannel3 value, in a twelve-byte payload: a zero byte, the
 * channel byte and ten skipped bytes, with an update raised after reads.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>气路时间程序数据包</summary>
    internal class GasTimeProgramPacket : PacketBase
    {
        private GasChannel3 _gasChannel;
        public string GasChannelPropertyName = "GasChannel";
        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x20; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // Always writes zero; the incoming byte is discarded on read.
            wrapper.AsByte(() => 0, i => { });
            wrapper.AsByte(() => (byte)GasChannel, b => GasChannel = (GasChannel3)b);
            wrapper.Skip(10);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>气路</summary>
        public GasChannel3 GasChannel
        {
            get { return _gasChannel; }
            set { SetProperty(ref _gasChannel, value, GasChannelPropertyName); }
        }
    }
}
