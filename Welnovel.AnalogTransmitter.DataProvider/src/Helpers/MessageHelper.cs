/*
 * Maps named window messages to shared MessageRaiser objects. RegisterMessage asks user32 for the
 * message id of a name and keeps one raiser per id in a static dictionary. RaiseMessage, given an
 * incoming id with its wParam and lParam, forwards them to that id's raiser. Ids that were never
 * registered are dropped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    public static class MessageHelper
    {
        // --- Fields ---

        private static readonly Dictionary<int, MessageRaiser> Raisers = new Dictionary<int, MessageRaiser>();

        // --- Static methods ---

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(int hwnd,  int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern int RegisterWindowMessage(string lpString);


        public static MessageRaiser RegisterMessage(string message)
        {
            MessageRaiser raiser;
            int messageId = RegisterWindowMessage(message);

            // RegisterWindowMessage yields the same id for the same string, so every caller
            // registering one name gets the same raiser and shares its subscribers.
            if (Raisers.TryGetValue(messageId, out raiser)) return raiser;

            raiser = new MessageRaiser { MessageId = messageId };
            Raisers[raiser.MessageId] = raiser;
            return raiser;
        }

        public static void RaiseMessage(int message, IntPtr wParam, IntPtr lParam)
        {
            MessageRaiser raiser;
            // Messages whose id has no registered raiser return here without effect.
            if (!Raisers.TryGetValue(message, out raiser)) return;
            raiser.RaiseOnMessage(wParam, lParam);
        }
    }
}
