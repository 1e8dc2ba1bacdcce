/*
 * Carries a valve control byte and a 16-bit cycle index in a twelve-byte payload: the control
 * byte, three skipped bytes, the cycle index and six more skipped bytes. Serialize uses one
 * ordered sequence for writing and reading, and after a read RaiseUpdated follows once both
 * properties are set.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class ValveControlPacket : PacketBase
    {
        private ValveControl _valveControl;
        public string ValveControlPropertyName = "ValveControl";
        private ushort _cycleIndex;
        public string CycleIndexPropertyName = "CycleIndex";

        protected override byte P
        {
            get { return 0x02; }
        }

        protected override byte C
        {
            get { return 0x22; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte)ValveControl, b => ValveControl = (ValveControl)b);
            // These three skipped bytes place the cycle index at offset 4.
            wrapper.Skip(3);
            wrapper.AsUInt16(() => CycleIndex, btd => CycleIndex = btd);
            wrapper.Skip(6);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>阀控制</summary>
        public ValveControl ValveControl
        {
            get { return _valveControl; }
            set
            {
                SetProperty(ref _valveControl, value, ValveControlPropertyName);
            }
        }

        public ushort CycleIndex
        {
            get { return _cycleIndex; }
            set { SetProperty(ref _cycleIndex, value, CycleIndexPropertyName); }
        }

    }
}
