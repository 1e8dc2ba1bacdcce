using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using DrawingPoint = System.Drawing.Point;
using Point = System.Windows.Point;
using WindowStartupLocation = System.Windows.WindowStartupLocation;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Extensions method for window.
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Changes the size, position and Z order of a window.
        /// </summary>
        /// <param name="hWnd">Handle of window.</param>
        /// <param name="hWndInsertAfter">hWndInsertAfter</param>
        /// <param name="x">Left location of window.</param>
        /// <param name="y">Top location of window.</param>
        /// <param name="cx">cx</param>
        /// <param name="cy">cy</param>
        /// <param name="flags">flags</param>
        /// <returns>Returns true if succedded.</returns>
        [SecurityCritical, DllImport(@"user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags);
    }
}
