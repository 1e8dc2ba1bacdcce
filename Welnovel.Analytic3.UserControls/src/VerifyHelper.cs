using System;
using System.Runtime.InteropServices;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Проверка цифровой подписи файла (Authenticode) средствами Windows (WinVerifyTrust)
    /// </summary>
    public static class VerifyHelper
    {
        private static readonly Guid ActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustFileInfo
        {
            /// <summary>
            /// Windows requires the structure size in the first field.
            /// </summary>
            public int StructSize = Marshal.SizeOf(typeof(WinTrustFileInfo));
            public string FilePath;
            public IntPtr FileHandle = IntPtr.Zero;
            public IntPtr KnownSubject = IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class WinTrustData
        {
            public int StructSize = Marshal.SizeOf(typeof(WinTrustData));
            public IntPtr PolicyCallbackData = IntPtr.Zero;
            public IntPtr SipClientData = IntPtr.Zero;
            public int UiChoice = 2; // WTD_UI_NONE
            /// <summary>
            /// 0 skips revocation checks; 1 checks the whole chain.
            /// </summary>
            public int RevocationChecks;
            public int UnionChoice = 1; // WTD_CHOICE_FILE
            public IntPtr FileInfo;
            /// <summary>
            /// 0 leaves no state handle, so nothing has to be closed afterwards.
            /// </summary>
            public int StateAction;
            public IntPtr StateData = IntPtr.Zero;
            public string UrlReference;
            public int ProvFlags;
            public int UiContext;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr window, [MarshalAs(UnmanagedType.LPStruct)] Guid action, WinTrustData data);

        /// <summary>
        /// true - файл подписан и подпись верна
        /// </summary>
        /// <param name="fileName">Проверяемый файл</param>
        /// <param name="checkRevocation">Проверять отзыв сертификата по всей цепочке</param>
        public static bool Verify(string fileName, bool checkRevocation)
        {
            // WinTrustData holds a pointer to the file info, so the info lives in unmanaged
            // memory.
            var fileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            var filled = false;
            try
            {
                // StructureToPtr allocates a native copy of FilePath. DestroyStructure frees it,
                // but only after this call succeeds, because an unfilled buffer holds no valid
                // pointer.
                Marshal.StructureToPtr(new WinTrustFileInfo { FilePath = fileName }, fileInfo, false);
                filled = true;
                var data = new WinTrustData { FileInfo = fileInfo, RevocationChecks = checkRevocation ? 1 : 0 };
                // Only 0 counts as a valid signature; any other code, such as an unsigned file or
                // a missing path, gives false.
                return WinVerifyTrust(IntPtr.Zero, ActionGenericVerifyV2, data) == 0;
            }
            catch (Exception)
            {
                // Marshaling errors also give false.
                return false;
            }
            finally
            {
                if (filled)
                    Marshal.DestroyStructure(fileInfo, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfo);
            }
        }
    }
}
