/*
 * Declares the kernel32 SetThreadExecutionState call and its flag values, which ask Windows to
 * keep the system or display awake.
 */
namespace Welnovel.Msd.Communication.Connections
{
    using System;
    using System.Runtime.InteropServices;

    internal static class Native
    {
        [Flags]
        public enum ExecutionState : uint
        {
            AwayModeRequired = 0x00000040,
            Continuous = 0x80000000,
            DisplayRequired = 0x00000002,
            SystemRequired = 0x00000001,
        }
        
        /// <summary>
        /// The call returns zero on failure, and SetLastError lets the caller read the Win32 error
        /// code.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern ExecutionState SetThreadExecutionState(ExecutionState state);
    }
}
