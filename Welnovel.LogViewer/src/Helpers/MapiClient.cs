using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Welnovel.LogViewer.Helpers
{
    /// <summary>
    /// Sends a message through the system mail client (Simple MAPI, MAPISendMail of MAPI32.DLL),
    /// which shows the message to the user before it goes.
    /// </summary>
    public class MapiClient
    {
        /// <summary>
        /// MAPI_LOGON_UI lets MAPI prompt for a logon, since no session is passed. MAPI_DIALOG
        /// shows the message to the user instead of sending it silently.
        /// </summary>
        private const int MapiLogonUi = 0x00000001;
        private const int MapiDialog = 0x00000008;

        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
        private readonly List<string> _attachments = new List<string>();
        private int _lastError;

        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        public void AddRecipient(string email, RecipientClass recipientClass)
        {
            // Only name is set and address stays null, so the e-mail reaches MAPI as a recipient
            // name.
            _recipients.Add(new MapiRecipDesc { recipClass = (int)recipientClass, name = email });
        }

        public void AddAttachment(string path)
        {
            _attachments.Add(path);
        }

        public bool SendMail(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // Recipients go into one unmanaged block, with entry i at offset i * size. The block's
            // pointer and count must agree.
            var size = Marshal.SizeOf(typeof(MapiRecipDesc));
            message.recips = Marshal.AllocHGlobal(size * _recipients.Count);
            message.recipCount = _recipients.Count;
            for (var i = 0; i < _recipients.Count; i++)
                Marshal.StructureToPtr(_recipients[i], message.recips + i * size, false);

            var fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
            message.files = Marshal.AllocHGlobal(fileSize * _attachments.Count);
            message.fileCount = _attachments.Count;
            for (var i = 0; i < _attachments.Count; i++)
                Marshal.StructureToPtr(new MapiFileDesc { position = -1, path = _attachments[i], name = Path.GetFileName(_attachments[i]) }, message.files + i * fileSize, false);

            try
            {
                // With the dialog flag the call returns only after the user sends or cancels.
                _lastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
            }
            catch (Exception)
            {
                // No MAPI32.DLL: no mail client can take the message.
                _lastError = 26;
            }
            finally
            {
                // DestroyStructure frees the ANSI strings that StructureToPtr allocated for each
                // entry. It must run before FreeHGlobal releases the block that holds their
                // pointers.
                for (var i = 0; i < _recipients.Count; i++)
                    Marshal.DestroyStructure(message.recips + i * size, typeof(MapiRecipDesc));
                for (var i = 0; i < _attachments.Count; i++)
                    Marshal.DestroyStructure(message.files + i * fileSize, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(message.recips);
                Marshal.FreeHGlobal(message.files);
            }

            // 0 is success, 1 is the user cancelling the message.
            return _lastError == 0 || _lastError == 1;
        }

        /// <summary>
        /// Text for the result of the last SendMail. Code 26 is also set when MAPI32.DLL cannot be
        /// called.
        /// </summary>
        public string GetLastError()
        {
            switch (_lastError)
            {
                case 2: return "General MAPI failure";
                case 3: return "Login failure";
                case 5: return "Insufficient memory";
                case 11: return "Attachment not found";
                case 12: return "Attachment open failure";
                case 14: return "Unknown recipient";
                case 26: return "No mail client installed";
                default: return "MAPI error " + _lastError;
            }
        }

        /// <summary>
        /// Field order and the ANSI strings must match the native Simple MAPI structs. Reordering
        /// or retyping a field shifts every field after it.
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
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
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
    }
}
