/*
 * Shared base for detector packets. M is fixed and P is the byte given at construction. Each
 * subclass supplies its own C byte and its body layout in Serialize.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// 描述检测器配置包
    /// </summary>
    internal abstract class DetectorPacketBase : PacketBase
    {
        private byte _p;

        protected DetectorPacketBase(byte p)
        {
            _p = p;
        }

        protected override byte M
        {
            get { return 0x72; }
        }        

        protected override byte P
        {
            get { return _p; }
        }

        protected abstract override byte C { get; }

        public abstract override void Serialize(Wrapper wrapper);
    }
}
