/*
 * Reports valve state in twelve bytes. Eight valve flags are packed into the first byte, then come
 * a ValveStatus byte, two skipped bytes, a 16-bit cycle index, a 16-bit ResidueDigree and four
 * trailing skipped bytes. Its ValvesIsOn has a setter, so a read passes the flags through
 * SetProperty like every other field. RaiseUpdated follows a read once all four values are set.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>阀状态数据包</summary>
    public class ValveStatusPacket : PacketBase
    {
        public string ValvesIsOnPropertyName = "ValvesIsOn";
        /// <summary>
        /// Starts with eight false flags, so a packet written before any read still has an array to
        /// pack.
        /// </summary>
        private bool[] _valvesIsOn = new bool[8];
        private ValveStatus _valveStatus;
        public string ValveStatusPropertyName = "ValveStatus";
        private ushort _cycleIndex;
        public string CycleIndexPropertyName = "CycleIndex";
        private ushort _residueDigree;
        public string ResidueDigreePropertyName = "ResidueDigree";
        protected override byte P
        {
            get { return 0x02; }
        }

        protected override byte C
        {
            get { return 0x80; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // ByteToBoolArrayHelper turns the flag array into one byte when writing. When reading,
            // it turns the byte back into an array, which replaces the array reference.
            wrapper.AsByte(() => Welnovel.Panel.MelsaNia.Helpers.ByteToBoolArrayHelper.ToByte(ValvesIsOn), b => ValvesIsOn = Welnovel.Panel.MelsaNia.Helpers.ByteToBoolArrayHelper.ToBoolArray(b));
            wrapper.AsByte(() => (byte)ValveStatus, b => ValveStatus = (ValveStatus)b);
            wrapper.Skip(2);
            wrapper.AsUInt16(() => CycleIndex, btd => CycleIndex = btd);
            wrapper.AsUInt16(() => ResidueDigree, btd => ResidueDigree = btd);
            wrapper.Skip(4);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public bool[] ValvesIsOn
        {
            get { return _valvesIsOn; }
            set { SetProperty(ref _valvesIsOn, value, ValvesIsOnPropertyName); }
        }

        /// <summary>阀工作状态</summary>
        public ValveStatus ValveStatus
        {
            get { return _valveStatus; }
            set { SetProperty(ref _valveStatus, value, ValveStatusPropertyName); }
        }

        /// <summary>进样阀的循环索引,从 0 开始</summary>
        public ushort CycleIndex
        {
            get { return _cycleIndex; }
            set { SetProperty(ref _cycleIndex, value, CycleIndexPropertyName); }
        }

        /// <summary>当前段倒计时</summary>
        public ushort ResidueDigree
        {
            get { return _residueDigree; }
            set { SetProperty(ref _residueDigree, value, ResidueDigreePropertyName); }
        }
    }
}
