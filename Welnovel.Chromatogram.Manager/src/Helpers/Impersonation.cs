using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Welnovel.Chromatogram.Manager.Helpers
{
    /// <summary>Работа от имени другой учётной записи Windows до вызова Dispose</summary>
    public class Impersonation : IDisposable
    {
        private const int Logon32LogonInteractive = 2;
        private const int Logon32ProviderDefault = 0;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        private readonly WindowsImpersonationContext _context;

        /// <param name="domain">Домен; null - локальная учётная запись</param>
        public Impersonation(string login, string password, string domain = null)
        {
            IntPtr token;
            // A null domain becomes ".", which LogonUser treats as the local account database.
            if (!LogonUser(login, domain ?? ".", password, Logon32LogonInteractive, Logon32ProviderDefault, out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                using (var identity = new WindowsIdentity(token))
                    _context = identity.Impersonate();
            }
            finally
            {
                // WindowsIdentity duplicates the token, so the raw handle is closed in every case,
                // including when Impersonate throws.
                CloseHandle(token);
            }
        }

        /// <summary>
        /// Impersonation applies to the calling thread only, and it lasts until Undo runs.
        /// </summary>
        public void Dispose()
        {
            _context.Undo();
        }
    }
}
