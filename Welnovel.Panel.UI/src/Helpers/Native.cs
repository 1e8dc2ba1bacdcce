/*
 * Declares the kernel32 call that asks Windows to keep the system or display from idling.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Welnovel.Panel.UI.Helpers
{
    internal static class Native
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern ExecutionState SetThreadExecutionState(ExecutionState state);

        /// <summary>
        /// Flag bits may be combined; Continuous keeps the request in force until the next call.
        /// </summary>
        [Flags]
        public enum ExecutionState : uint
        {
            AwayModeRequired = 0x00000040,
            Continuous = 0x80000000,
            DisplayRequired = 0x00000002,
            SystemRequired = 0x00000001
        }
    }
}
