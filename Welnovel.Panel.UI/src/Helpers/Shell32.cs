using System.Runtime.InteropServices;

namespace Welnovel.Panel.UI.Helpers
{
    /// <summary>
    /// Wrappers for Win32 API Shell32
    /// </summary>
    public static class Shell32
    {
        /// <summary>
        /// Add AppId to current process.
        /// </summary>
        /// <param name="appId">AppId.</param>
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appId);
    }
}
