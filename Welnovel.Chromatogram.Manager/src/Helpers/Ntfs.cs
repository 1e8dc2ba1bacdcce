using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Welnovel.Chromatogram.Manager.Helpers
{
    /// <summary>
    /// Потоки файлов NTFS, в том числе альтернативные ("file:stream"), которые FileStream .NET
    /// по имени не открывает.
    /// </summary>
    public static class Ntfs
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, FileAccess access, FileShare share, IntPtr security, FileMode mode, int flags, IntPtr template);

        /// <summary>
        /// These are the native generic access rights. FileAccess values are not these numbers, so
        /// they are translated below.
        /// </summary>
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;

        public static FileStream CreateFileStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            uint desired = 0;
            if ((access & FileAccess.Read) != 0) desired |= GenericRead;
            if ((access & FileAccess.Write) != 0) desired |= GenericWrite;
            // The cast only carries the native rights through the P/Invoke signature. FileMode
            // values CreateNew to Truncate equal the native creation dispositions.
            var handle = CreateFile(path, (FileAccess)desired, share, IntPtr.Zero, mode, 0, IntPtr.Zero);
            if (handle.IsInvalid)
                throw new IOException(path, new Win32Exception(Marshal.GetLastWin32Error()));
            // From here on, the FileStream owns the handle and closes it.
            return new FileStream(handle, access);
        }

        /// <summary>
        /// Any failure gives false and a null stream, and the error detail is dropped.
        /// </summary>
        public static bool TryCreateFileStream(string path, FileMode mode, FileAccess access, FileShare share, out FileStream fileStream)
        {
            try
            {
                fileStream = CreateFileStream(path, mode, access, share);
                return true;
            }
            catch (Exception)
            {
                fileStream = null;
                return false;
            }
        }
    }
}
