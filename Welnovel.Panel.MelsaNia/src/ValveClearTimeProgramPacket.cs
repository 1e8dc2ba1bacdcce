/*
 * Writes a fixed twelve-byte payload: a zero byte, the byte 0x21 and ten skipped bytes. It has no
 * properties, ignores both bytes on read and raises no update. Its P and C values match
 * GasTimeProgramPacket's.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// 阀时间程序数据包
    /// </summary>
    internal class ValveClearTimeProgramPacket : PacketBase
    {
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
            wrapper.AsByte(() => 0, i => { });
            wrapper.AsByte(() => 0x21, i => { });
            wrapper.Skip(10);
        }
    }
}
