/*
 * Describes one valve program step, and Serialize encodes and decodes its four properties in
 * order, raising an update after reads. For the IExtraIdPacket contract the valve number is the
 * key. SelectPacket looks ahead at that byte in the incoming data, restores the position and
 * returns the first packet in source with the same valve. IsEqualsWith treats packets with the
 * same valve number as one entry.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{

    /// <summary>阀时间程序数据包</summary>
    internal class ValveProgramSetupPacket : PacketBase, IExtraIdPacket
    {
        /// <summary>序列号</summary>
        private byte _serialNo;
        public string SerialNoPropertyName = "SerialNo";

        private byte _valveNo;
        public string ValveNoPropertyName = "ValveNo";

        private byte _action;
        public string ActionPropertyName = "Action";

        private uint _time;
        public string TimePropertyName = "Time";

        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x22; }
        }

        /// <summary>
        /// Layout: serial number, valve number, action, 32-bit unscaled time, four padding bytes.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => SerialNo, b => SerialNo = b);
            wrapper.AsByte(() => ValveNo, b => ValveNo = b);
            wrapper.AsByte(() => Action, b => Action = b);
            wrapper.AsUInt32(() => Time, u => Time = u);
            wrapper.Skip(4);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>序列号</summary>
        public byte SerialNo
        {
            get { return _serialNo; }
            set { SetProperty(ref _serialNo, value, SerialNoPropertyName); }
        }

        public byte ValveNo
        {
            get { return _valveNo; }
            set { SetProperty(ref _valveNo, value, ValveNoPropertyName); }
        }

        public byte Action
        {
            get { return _action; }
            set { SetProperty(ref _action, value, ActionPropertyName); }
        }

        public uint Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, TimePropertyName); }
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // 读取第三字节是阀编号, 之后恢复 position
            int valveNo = 0;
            wrapper.Skip(1);
            wrapper.AsByte(() => valveNo, i => { valveNo = i; });
            // Back(2) covers the skipped serial number plus the valve byte just read, leaving the
            // wrapper where the packet's own Serialize expects to begin.
            wrapper.Back(2);

            // Null when no packet has this valve number; if several share it, the first match
            // wins.
            return source.OfType<ValveProgramSetupPacket>().FirstOrDefault(p => p.ValveNo == valveNo);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            // Serial number, action and time are ignored, so two steps for the same valve compare
            // as equal.
            return packet is ValveProgramSetupPacket && ((ValveProgramSetupPacket)packet).ValveNo == ValveNo;
        }
    }
}
