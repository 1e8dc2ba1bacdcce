/*
 * Holds a detector's AD parameters as three 32-bit fields, moved by Serialize in the order
 * Frequency, D1, D2 for both reading and writing. P comes from the constructor through
 * DetectorPacketBase, so one class serves every P value.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorADParameterSetupPacket : DetectorPacketBase
    {
        public string FrequencyPropertyName = "Frequency";

        /// <summary>
        /// Starts at 4, so a packet written before any read sends 4 rather than 0.
        /// </summary>
        private uint _frequency = 4;

        public string D1PropertyName = "D1";

        public string D2PropertyName = "D2";

        protected override byte C
        {
            get
            {
                return 0x25;
            }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsUInt32(() => Frequency, u => Frequency = u);
            wrapper.AsUInt32(() => D1, u => D1 = u);
            wrapper.AsUInt32(() => D2, u => D2 = u);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public DetectorADParameterSetupPacket(byte p)
            : base(p)
        {
        }

        public uint Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value, () => Frequency); }
        }

        private uint _d1;

        public uint D1
        {
            get { return _d1; }
            set { SetProperty(ref _d1, value, () => D1); }
        }

        private uint _d2;

        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, () => D2); }
        }
    }
}
