/*
 * Packs eight on/off flags into the first byte of a twelve-byte payload through
 * ByteToBoolArrayHelper and skips the other eleven bytes.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class ValveOutputPacket : PacketBase
    {
        public string ValvesIsOnPropertyName = "ValvesIsOn";
        private bool[] _valvesIsOn = new bool[8];
        /// <summary>
        /// Only a getter is exposed, so callers change the flags in place. A read replaces the
        /// whole array, so a reference taken earlier keeps the old flags.
        /// </summary>
        public bool[] ValvesIsOn
        {
            get
            {
                return _valvesIsOn;
            }
        }

        protected override byte P
        {
            get { return 0x02; }
        }

        protected override byte C
        {
            get { return 0x20; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Welnovel.Panel.MelsaNia.Helpers.ByteToBoolArrayHelper.ToByte(_valvesIsOn), b => _valvesIsOn = Welnovel.Panel.MelsaNia.Helpers.ByteToBoolArrayHelper.ToBoolArray(b));
            wrapper.Skip(11);
        }
    }
}
