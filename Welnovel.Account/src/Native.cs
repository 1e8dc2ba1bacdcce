/*
 * Gives the milliseconds since the last keyboard or mouse input in this session, using Win32
 * GetLastInputInfo. AccountManager's auto-logout relies on it.
 */
using System.Runtime.InteropServices;

namespace Welnovel.Account
{
    static class Native
    {   
        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LastInputInfo lastInputInfo);

        public static uint GetIdleInputTickCount()
        {
            // GetLastInputInfo requires cbSize to hold the struct's size, which is 8 bytes.
            var lastInputInfo = new LastInputInfo
                {
                   cbSize = (uint)Marshal.SizeOf(typeof(LastInputInfo)),
                   dwTime = 0
                };
            var idleTickCount = 0u;
            if (GetLastInputInfo(ref lastInputInfo))
            {
                // Unsigned subtraction in the default unchecked context survives tick-count
                // wraparound. For example, 5 − 4294967291 gives 10.
                idleTickCount = (uint)System.Environment.TickCount - lastInputInfo.dwTime;
            }
            // A failed call returns 0, which counts as just active, so no logout follows.
            return idleTickCount;
        }

        struct LastInputInfo
        {
            public uint cbSize;
            public uint dwTime;
        }
    }
}
