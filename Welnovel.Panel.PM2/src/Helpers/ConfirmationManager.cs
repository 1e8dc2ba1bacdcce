/*
 * Lets a sender block until a confirmation for a packet id arrives. WaitConfirmation arms the
 * event for the packet's id and waits on it, while Update, fed with confirmation packets, signals
 * the event of every id they list. Both reach the events through GetEvent, which shares one lazily
 * created ManualResetEvent per byte id under a lock.
 */
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class ConfirmationManager
    {
        private readonly Dictionary<byte, ManualResetEvent> _events = new Dictionary<byte, ManualResetEvent>();

        /// <summary>
        /// Creates the event unsignaled on first use of a key. Entries are never removed, so there
        /// are at most 256. With reset set, the event is cleared while still inside the lock.
        /// </summary>
        private ManualResetEvent GetEvent(byte key, bool reset = false)
        {
            lock (this)
            {
                ManualResetEvent manualResetEvent;

                if (!_events.TryGetValue(key, out manualResetEvent))
                {
                    _events[key] = manualResetEvent = new ManualResetEvent(false);
                }

                if (reset)
                    manualResetEvent.Reset();

                return manualResetEvent;
            }
        }

        public void Update(ConfirmationPacket packet)
        {
            foreach (var item in packet.Confirmations)
            {
                GetEvent(item.PacketId).Set();
            }
        }

        /// <summary>
        /// Resetting before waiting means that a confirmation signaled earlier for the same id does
        /// not count. Returns false if no confirmation arrives within timeout milliseconds (default
        /// 5000).
        /// </summary>
        public bool WaitConfirmation(IPacket<byte> packet, int timeout = 5000)
        {
            return GetEvent(packet.Id, true).WaitOne(timeout);
        }
    }
}
