/*
 * Holds one registered message id and the event its subscribers attach to; MessageHelper calls
 * RaiseOnMessage to pass a message's wParam and lParam on.
 */
using System;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    public class MessageRaiser
    {
        // --- Public properties ---

        public int MessageId { get; set; }

        public event Action<IntPtr, IntPtr> OnMessage;

        // --- Internal methods ---

        internal void RaiseOnMessage(IntPtr wParam, IntPtr lParam)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot null it.
            Action<IntPtr, IntPtr> handler = OnMessage;
            if (handler != null) handler(wParam, lParam);
        }
    }
}
