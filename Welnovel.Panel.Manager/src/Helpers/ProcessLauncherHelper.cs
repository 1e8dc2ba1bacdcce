using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Welnovel.Panel.Manager.Helpers
{
    /// <summary>
    /// Starts a program from the service in the session of the user logged in at the console
    /// (Terminal Services API). Where that API does not exist (not Windows) nobody counts as logged
    /// in, so the caller starts the program as the service account.
    /// </summary>
    internal static class ProcessLauncherHelper
    {
        private static bool IsWindows
        {
            // Win32NT covers every NT-based Windows. Elsewhere the wtsapi32 calls below could not
            // be made.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static string GetLoggedInUserName()
        {
            if (!IsWindows)
                return null;
            var sessionId = WTSGetActiveConsoleSessionId();
            // 0xFFFFFFFF means no session is attached to the console.
            if (sessionId == NoSession)
                return null;
            IntPtr buffer;
            int length;
            // IntPtr.Zero is the local server, and class 5 asks for the session's user name.
            if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, WtsUserName, out buffer, out length))
                return null;
            try
            {
                var name = Marshal.PtrToStringUni(buffer);
                // A session with no user logged on returns an empty name, which counts as nobody.
                return string.IsNullOrEmpty(name) ? null : name;
            }
            finally
            {
                // The buffer belongs to WTS and must go back through WTSFreeMemory, even if
                // reading it throws.
                WTSFreeMemory(buffer);
            }
        }

        public static bool IsAnyUserLogged()
        {
            return GetLoggedInUserName() != null;
        }

        /// <summary>
        /// WTSQueryUserToken works only for a caller holding the TCB privilege, such as
        /// LocalSystem. Each failing step throws Win32Exception with the system error code.
        /// </summary>
        public static Process LaunchUserProcess(string file, string parameters, string workingDirectory, bool visible)
        {
            IntPtr userToken, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out userToken))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                // CreateProcessAsUser needs a primary token, hence TokenPrimary.
                if (!DuplicateTokenEx(userToken, MaximumAllowed, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                // The result is ignored. If this fails, environment stays IntPtr.Zero and the
                // process inherits the service's environment.
                CreateEnvironmentBlock(out environment, primaryToken, false);
                var startupInfo = new StartupInfo
                {
                    cb = Marshal.SizeOf(typeof(StartupInfo)),
                    lpDesktop = @"winsta0\default",
                    dwFlags = StartfUseShowWindow,
                    wShowWindow = (short)(visible ? SwShow : SwHide)
                };
                ProcessInformation processInformation;
                // The file is quoted so a path with spaces stays one argument. Parameters are
                // appended as they are.
                var commandLine = "\"" + file + "\" " + parameters;
                if (!CreateProcessAsUser(primaryToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false,
                        CreateUnicodeEnvironment | (visible ? CreateNewConsole : CreateNoWindow), environment,
                        workingDirectory, ref startupInfo, out processInformation))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                // The native handles are closed here and the Process is reopened by id. If the
                // program has already exited, GetProcessById throws ArgumentException.
                CloseHandle(processInformation.hThread);
                CloseHandle(processInformation.hProcess);
                return Process.GetProcessById(processInformation.dwProcessId);
            }
            finally
            {
                if (environment != IntPtr.Zero)
                    DestroyEnvironmentBlock(environment);
                if (primaryToken != IntPtr.Zero)
                    CloseHandle(primaryToken);
                // userToken is always valid here because the query above succeeded.
                CloseHandle(userToken);
            }
        }

        private const uint NoSession = 0xFFFFFFFF;
        private const int WtsUserName = 5;
        private const uint MaximumAllowed = 0x02000000;
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        private const int StartfUseShowWindow = 0x1;
        private const int SwHide = 0;
        private const int SwShow = 5;
        private const uint CreateUnicodeEnvironment = 0x400;
        private const uint CreateNewConsole = 0x10;
        private const uint CreateNoWindow = 0x08000000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct StartupInfo
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessInformation
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr server, uint sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr token, uint access, IntPtr attributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
