using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Welnovel.Converter.Common.Utils
{
    /// <summary>
    /// Sends a letter through the system's Simple MAPI mail client (mapi32.dll, Windows only):
    /// recipients and attached files are gathered first, Send hands them on in one message.
    /// </summary>
    public class MapiWrapper
    {
        /// <summary>
        /// Field order and types mirror the Simple MAPI structures. MAPISendMail reads them as laid
        /// out, so fields must not be reordered or retyped.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Send never clears these lists, so a second Send goes to the same recipients with the
        /// same files.
        /// </summary>
        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
        private readonly List<string> _attachments = new List<string>();

        public void AddRecip(string name, string address, bool cc)
        {
            // A null or empty address is passed as null, leaving only the name. Any other address
            // is sent with the SMTP: address-type prefix.
            _recipients.Add(new MapiRecipDesc
            {
                recipClass = cc ? MAPI_CC : MAPI_TO,
                name = name,
                address = string.IsNullOrEmpty(address) ? null : "SMTP:" + address
            });
        }

        public void Attach(string path)
        {
            _attachments.Add(path);
        }

        /// <summary>
        /// Returns the MAPI result code, 0 on success; with showDialog the mail client shows the
        /// letter to the user before it goes.
        /// </summary>
        public int Send(string subject, string body, bool showDialog)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            var buffers = new List<IntPtr>();
            try
            {
                // Recipients with neither a name nor an address are dropped and not counted.
                message.recips = Write(_recipients.Where(recipient => !string.IsNullOrEmpty(recipient.name) || recipient.address != null).ToList(), buffers, out message.recipCount);
                // position -1 keeps the file out of the body text; name is the file name without
                // its folder.
                message.files = Write(_attachments.Select(file => new MapiFileDesc { position = -1, path = file, name = Path.GetFileName(file) }).ToList(), buffers, out message.fileCount);
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | (showDialog ? MAPI_DIALOG : 0), 0);
            }
            finally
            {
                // Runs after MAPISendMail returns, since the message points into these blocks. It
                // also runs when marshalling throws halfway.
                foreach (var buffer in buffers)
                    Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Copies the items into one unmanaged array and adds the block to buffers for the caller
        /// to free. An empty list allocates nothing and gives IntPtr.Zero.
        /// </summary>
        private static IntPtr Write<T>(IList<T> items, List<IntPtr> buffers, out int count)
        {
            count = items.Count;
            if (count == 0)
                return IntPtr.Zero;
            var size = Marshal.SizeOf(typeof(T));
            var buffer = Marshal.AllocHGlobal(size * count);
            buffers.Add(buffer);
            for (var i = 0; i < count; i++)
                Marshal.StructureToPtr(items[i], new IntPtr(buffer.ToInt64() + i * size), false);
            return buffer;
        }
    }
}
