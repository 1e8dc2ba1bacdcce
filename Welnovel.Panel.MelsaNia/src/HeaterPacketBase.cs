/*
 * Base for packets keyed by a heater. Subclasses define the body layout, and the base reuses it to
 * find an already held packet for the same heater.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal abstract class HeaterPacketBase : PacketBase, IExtraIdPacket
    {
        private Heaters _heater;

        public string HeaterPropertyName = "Heater";

        protected abstract override byte P { get; }

        protected abstract override byte C { get; }

        public abstract override void Serialize(Wrapper wrapper);

        public Heaters Heater
        {
            get { return _heater; }
            set { SetProperty(ref _heater, value, () => Heater); }
        }

        protected abstract HeaterPacketBase GetNewInstance();

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            // Parses the body into a throwaway instance to learn the heater. It then rewinds by
            // exactly the bytes consumed, so the matched packet's Serialize starts at the same
            // position. Returns null when no held packet has that heater.
            var newInstance = GetNewInstance();
            long tmp = wrapper.Position;
            newInstance.Serialize(wrapper);
            wrapper.Back((int)(wrapper.Position - tmp));
            return source.OfType<HeaterPacketBase>().FirstOrDefault(p => p.Heater == newInstance.Heater);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as HeaterPacketBase;
            return p != null && p.Heater == Heater;
        }
    }
}
