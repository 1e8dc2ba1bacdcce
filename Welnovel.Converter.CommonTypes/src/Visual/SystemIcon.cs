using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Welnovel.Converter.CommonTypes.Visual
{
    /// <summary>
    /// The shell's icon for a file or a drive (SHGetFileInfo).
    /// </summary>
    public static class SystemIcon
    {
        public enum IconSize
        {
            Large,
            Small
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// 260 and 80 are the SHFILEINFO buffer lengths in characters; CharSet.Auto makes them
            /// wide on Unicode systems.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_LINKOVERLAY = 0x8000;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetFileIcon(string path, IconSize size, bool linkOverlay)
        {
            var flags = SHGFI_ICON | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            if (linkOverlay)
                flags |= SHGFI_LINKOVERLAY;
            return GetIcon(path, flags);
        }

        public static Icon GetDriveIcon(string name, IconSize size)
        {
            // Same as GetFileIcon with no link overlay.
            return GetIcon(name, SHGFI_ICON | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON));
        }

        private static Icon GetIcon(string path, uint flags)
        {
            var info = new SHFILEINFO();
            // The return value is not checked; success is judged by hIcon alone.
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags);
            if (info.hIcon == IntPtr.Zero)
                return null;
            // Icon.FromHandle does not own the handle but the clone does, so the shell's handle
            // can be destroyed right after.
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
