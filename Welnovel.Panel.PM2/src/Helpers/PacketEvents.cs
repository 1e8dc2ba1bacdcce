/*
 * Keeps one ManualResetEvent per packet, keyed by the packet object's own equality. The indexer
 * returns null for an unknown packet, and its setter replaces any existing entry. AddNew stores
 * and returns a new unsignaled event, replacing any earlier one. Nothing here locks the
 * dictionary.
 */
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Helpers
{
    public class PacketEvents
    {
        private readonly Dictionary<IPacket<byte>, ManualResetEvent> _events = new Dictionary<IPacket<byte>, ManualResetEvent>();

        public ManualResetEvent this[IPacket<byte> key]
        {
            get
            {
                ManualResetEvent value;
                return _events.TryGetValue(key, out value) ? value : null; 
            }
            set { _events[key] = value; }
        }

        public ManualResetEvent AddNew(IPacket<byte> packet)
        {
            return _events[packet] = new ManualResetEvent(false);
        }

        public void Remove(IPacket<byte> packet)
        {
            _events.Remove(packet);
        }
    }
}
