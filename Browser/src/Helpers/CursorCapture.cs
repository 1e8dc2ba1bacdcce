using System;
using System.Runtime.InteropServices;

namespace Browser.Helpers
{
    /// <summary>
    /// Курсор мыши для записи экрана (user32)
    /// </summary>
    public static class CursorCapture
    {
        /// <summary>
        /// Sequential layout matches the user32 structures field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CursorInfo
        {
            /// <summary>
            /// user32 requires cbSize to hold the structure size before GetCursorInfo is called.
            /// </summary>
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public Point ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Iconinfo
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorInfo(out CursorInfo pci);

        /// <summary>
        /// The copied icon handle belongs to the caller and has to be released with DestroyIcon.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr CopyIcon(IntPtr hIcon);

        /// <summary>
        /// The hbmMask and hbmColor bitmaps it fills belong to the caller and have to be deleted.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out Iconinfo piconinfo);

        [DllImport("user32.dll")]
        public static extern bool DrawIcon(IntPtr hdc, int x, int y, IntPtr hIcon);
    }
}
