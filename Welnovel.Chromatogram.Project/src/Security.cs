/*
 * Helpers for Windows access checks: a role test for the current user and a directory ACL for
 * project folders. ProjectSecurity builds a new DirectorySecurity on each read. SYSTEM and
 * Administrators get full control, and Users get data and attribute access without delete. Guests
 * get read access, with writes and delete explicitly denied.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Welnovel.Chromatogram.Project
{
  public static class Security
  {
    public static bool IsCurrentUserInRole(WindowsBuiltInRole role)
    {
      var identity = WindowsIdentity.GetCurrent();
      // Returns false rather than throwing when no identity is available.
      if (identity == null)
        return false;

      var principal = new WindowsPrincipal(identity);
      return principal.IsInRole(role);
    }

    public const WellKnownSidType Admins = WellKnownSidType.BuiltinAdministratorsSid;
    public const WellKnownSidType Users = WellKnownSidType.BuiltinUsersSid;
    public const WellKnownSidType Guests = WellKnownSidType.BuiltinGuestsSid;

    private static FileSystemAccessRule CreateAccessRule(
      WellKnownSidType sid,
      AccessControlType access,
      FileSystemRights rights)
    {
      // A null domain SID is enough for the built-in and local-system SIDs used here. Both inherit
      // flags with no propagation limit apply each rule to the folder, its files and its
      // subfolders.
      return new FileSystemAccessRule(
        new SecurityIdentifier(sid, null),
        rights,
        InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
        PropagationFlags.None,
        access);
    }

    public static DirectorySecurity ProjectSecurity
    {
      get
      {
        var fsec = new DirectorySecurity();
        fsec.AddAccessRule(CreateAccessRule(
          WellKnownSidType.LocalSystemSid,
          AccessControlType.Allow,
          FileSystemRights.FullControl));
        fsec.AddAccessRule(CreateAccessRule(
          WellKnownSidType.BuiltinAdministratorsSid,
          AccessControlType.Allow,
          FileSystemRights.FullControl));
        // On a directory WriteData and AppendData also allow creating files and subfolders, but
        // this rule grants no Delete.
        fsec.AddAccessRule(CreateAccessRule(
          WellKnownSidType.BuiltinUsersSid,
          AccessControlType.Allow,
          FileSystemRights.ReadData |
            FileSystemRights.WriteData |
            FileSystemRights.AppendData |
            FileSystemRights.ReadExtendedAttributes |
            FileSystemRights.WriteExtendedAttributes |
            FileSystemRights.ReadAttributes |
            FileSystemRights.WriteAttributes |
            FileSystemRights.ReadPermissions ));
        fsec.AddAccessRule(CreateAccessRule(
          WellKnownSidType.BuiltinGuestsSid,
          AccessControlType.Allow,
          FileSystemRights.Read));
        // In a canonically ordered ACL Windows checks explicit deny entries before allow entries,
        // so this deny overrides the write rights an allow would give Guests.
        fsec.AddAccessRule(CreateAccessRule(
          WellKnownSidType.BuiltinGuestsSid,
          AccessControlType.Deny,
          FileSystemRights.WriteData |
          FileSystemRights.AppendData |
          FileSystemRights.WriteExtendedAttributes|
          FileSystemRights.WriteAttributes |
          FileSystemRights.Delete ));
        return fsec;
      }
    }
  }
}
