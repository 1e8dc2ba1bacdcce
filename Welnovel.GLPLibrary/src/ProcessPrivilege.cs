/*
 * Switches one named privilege on or off in the current process token through Win32 calls. Set
 * returns true only if the privilege name is resolved, the token is opened and adjusted, and the
 * last Win32 error is zero afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace Welnovel.GLPLibrary
{
  static class ProcessPrivilege
  {
    public const string Restore = "SeRestorePrivilege";
    public const string Backup = "SeBackupPrivilege";
    public const string TakeOwnership = "SeTakeOwnershipPrivilege";

    [DllImport("kernel32.dll", ExactSpelling = true)]
    static extern IntPtr GetCurrentProcess();

    [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
    static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

    [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
    static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

    [DllImport("advapi32.dll", SetLastError = true)]
    static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

    public static bool Set(string privilege, bool isEnabled = true)
    {
      const int TokenAdjustPrivileges = 0x00000020;
      const int TokenQuery = 0x00000008;

      const int ErrorSuccess = 0;

      const int SePrivilegeEnabled = 0x00000002;
      const int SePrivilegeDisabled = 0x00000000;

      IntPtr token;
      // Count = 1 means only the single privilege carried in this struct is changed.
      TokenPrivileges tokenPrivileges = new TokenPrivileges
      {
        Count = 1,
        Attributes = isEnabled ? SePrivilegeEnabled : SePrivilegeDisabled
      };
      // The && chain stops at the first call that fails. The final error check is needed because
      // AdjustTokenPrivileges can return true while reporting that the token does not hold the
      // privilege.
      return LookupPrivilegeValue(null, privilege, out tokenPrivileges.Luid) &&
             OpenProcessToken(GetCurrentProcess(), TokenAdjustPrivileges | TokenQuery, out token) &&
             AdjustTokenPrivileges(token, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero) &&
             Marshal.GetLastWin32Error() == ErrorSuccess;
    }

    /// <summary>
    /// Pack = 1 lays out the struct as TOKEN_PRIVILEGES with one entry: a count, a 64-bit LUID, and
    /// the attribute flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct TokenPrivileges
    {
      public int Count;
      public long Luid;
      public int Attributes;
    }
  }
}
