/*
 * Broadcasts a registered window message to the top-level windows, registering each message name
 * through user32 once and caching its id by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class MessageHelper
    {
        private const int HwndBroadcast = 0xffff;
        private static readonly Dictionary<string, int> Messages = new Dictionary<string, int>();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(int hwnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RegisterWindowMessage(string lpString);

        public static void SendBroadcastMessage(string message, IntPtr wParam, IntPtr lParam)
        {
            int msgId;
            if(!Messages.TryGetValue(message, out msgId))
            {
                msgId = Messages[message] = RegisterWindowMessage(message);
            }

            // A failed registration returns 0 and is cached too, so that name is never registered
            // again and every later send for it returns here.
            if (msgId == 0)
                return;

            SendMessage(HwndBroadcast, msgId, wParam, lParam);
        }
    }
}
