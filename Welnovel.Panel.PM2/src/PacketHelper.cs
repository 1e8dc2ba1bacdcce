/*
 * Raises a packet's Updated event with the packet as sender and empty args, and does nothing when
 * no handler is attached.
 */
using System;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    static class PacketHelper
    {
        public static void RaiseUpdated(this EventHandler handler, IPacket<byte> sender)
        {
            if (handler == null) return;
            handler.Invoke(sender, EventArgs.Empty);
        }
    }
}
