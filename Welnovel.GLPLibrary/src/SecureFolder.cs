/*
 * Creates directories and locks or unlocks whole directory trees by rewriting NTFS owners and
 * ACLs. Protect and Unprotect first enable the restore, backup and take-ownership privileges. They
 * then make Administrators the owner of the root, write a new root ACL, and walk the subtree
 * recursively, resetting each entry's owner and turning its inheritance back on. The privileges
 * are disabled again when the shared disposable returned by ElevateProcessPrivileges is disposed.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Тип для работы с директориями без ограничений
  /// </summary>
  public static class SecureFolder
  {
    static readonly Lazy<SecurityIdentifier> WorldSid = new Lazy<SecurityIdentifier>(() =>
      new SecurityIdentifier(WellKnownSidType.WorldSid, null));
    static readonly Lazy<SecurityIdentifier> AdminsSid = new Lazy<SecurityIdentifier>(() =>
      new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null));
    /// <summary>
    /// A single shared instance, boxed once. Every call to ElevateProcessPrivileges returns this
    /// same object.
    /// </summary>
    static readonly IDisposable LowerProcessPrivileges = new LowerProcessPrivilegesDisposable();

    /// <summary>
    /// Rules added here flow down to both subfolders and files, with no propagation limits.
    /// </summary>
    static void AddAccessRule<T>(this T security, IdentityReference sid, FileSystemRights rights,
      AccessControlType access = AccessControlType.Allow) where T : FileSystemSecurity
    {
      security.AddAccessRule(new FileSystemAccessRule(sid, rights,
        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
        access));
    }


    static void ChangeProcessPrivileges(bool enable)
    {
      // Privileges are changed in the order Restore, Backup, TakeOwnership, stopping at the first
      // one that fails.
      if (!ProcessPrivilege.Set(ProcessPrivilege.Restore, enable) ||
          !ProcessPrivilege.Set(ProcessPrivilege.Backup, enable) ||
          !ProcessPrivilege.Set(ProcessPrivilege.TakeOwnership, enable))
        throw new ApplicationException("Can't change process privileges");
    }

    /// <summary>
    /// повысить доступ программы
    /// </summary>
    public static IDisposable ElevateProcessPrivileges()
    {
      ChangeProcessPrivileges(true);
      return LowerProcessPrivileges;
    }


    static void SetAccessControls(string path, IdentityReference owner, Action progress)
    {
      // Subdirectories are handled before the files of the same level, and each one is descended
      // into immediately after it is processed.
      foreach (var dir in Directory.GetDirectories(path))
      {
        // определяем того, кому будет доступна папка
        var security = new DirectorySecurity();
        // The first write only sets the owner to Administrators, before the second write assigns
        // the final owner.
        security.SetOwner(AdminsSid.Value);
        Directory.SetAccessControl(dir, security);

        security = new DirectorySecurity();
        // The second write carries no explicit rules and leaves inheritance unprotected, so the
        // entry takes the inheritable rules of its parent.
        security.SetAccessRuleProtection(false, true); // метод снятия запрета на наследование
        security.SetOwner(owner);
        Directory.SetAccessControl(dir, security);

        // Progress fires once per directory and once per file, so a tree with 3 folders and 10
        // files reports 13 times.
        progress?.Invoke();

        SetAccessControls(dir, owner, progress); // повторяем для всех вложенных элементов
      }

      foreach (var file in Directory.GetFiles(path))
      {
        // определяем того, кому будет доступен файл
        var security = new FileSecurity();
        security.SetOwner(AdminsSid.Value);
        File.SetAccessControl(file, security);

        security = new FileSecurity();
        security.SetAccessRuleProtection(false, true);
        security.SetOwner(owner);
        File.SetAccessControl(file, security);

        progress?.Invoke();
      }
    }

    /// <summary>
    /// Создать директорию, если её нет
    /// </summary>
    /// <param name="path">Путь к директории</param>
    public static void Create(string path)
    {
      // An existing directory is left as is; its ACL is not touched.
      if (Directory.Exists(path))
        return;
      // The ACL is built for the identity that is current inside the SecureUser.Impersonate(false)
      // scope.
      using (SecureUser.Impersonate(false))
      using (var identity = WindowsIdentity.GetCurrent())
      {
        var security = new DirectorySecurity();
        // That identity gets full control and Everyone gets read, both inherited by children.
        security.AddAccessRule(identity.User, FileSystemRights.FullControl, AccessControlType.Allow);
        security.AddAccessRule(WorldSid.Value, FileSystemRights.Read, AccessControlType.Allow);
        Directory.CreateDirectory(path, security);
      }
    }

    /// <summary>
    /// Установить ограничения в доступе
    /// </summary>
    /// <param name="path">Путь до директории</param>
    /// <param name="progress">Метод для обработки текущего прогресса</param>
    public static void Protect(string path, Action progress = null)
    {
      if (!Directory.Exists(path))
        return;

      // The using block lowers the privileges again even if a step below throws.
      using (ElevateProcessPrivileges()) // повышаем доступ программы
      {
        var adminSecurity = new DirectorySecurity();
        adminSecurity.SetOwner(AdminsSid.Value);
        // Ownership passes to Administrators before the protected ACL is written.
        Directory.SetAccessControl(path, adminSecurity);

        SecurityIdentifier currentUser;
        using (SecureUser.Impersonate(false))
          using (var identity = WindowsIdentity.GetCurrent())
            currentUser = identity.User;

        var security = new DirectorySecurity();
        security.AddAccessRule(currentUser, FileSystemRights.FullControl, AccessControlType.Allow);
        security.AddAccessRule(WorldSid.Value, FileSystemRights.Read, AccessControlType.Allow);
        // Protection is turned on and inherited rules are not kept, so the root holds only the two
        // explicit rules above.
        security.SetAccessRuleProtection(true, false); // запрет наследования правил безопасности
        security.SetOwner(currentUser);
        Directory.SetAccessControl(path, security);

        // Every entry below then gets the current user as owner and inherits the protected root
        // ACL.
        SetAccessControls(path, currentUser, progress);
      }
    }

    /// <summary>
    /// Снять ограничения в доступе
    /// </summary>
    /// <param name="path">Путь до директории</param>
    /// <param name="progress">Метод для обработки текущего прогресса</param>
    public static void Unprotect(string path, Action progress = null)
    {
      if (!Directory.Exists(path))
        return;

      using (ElevateProcessPrivileges()) // повышаем доступ программы
      {
        var adminSecurity = new DirectorySecurity();
        adminSecurity.SetOwner(AdminsSid.Value);
        Directory.SetAccessControl(path, adminSecurity);


        var security = new DirectorySecurity();
        // Everyone gets Modify, and inheritance from the parent resumes. The root stays owned by
        // Administrators, and so do all entries below it.
        security.AddAccessRule(WorldSid.Value, FileSystemRights.Modify, AccessControlType.Allow);
        security.SetAccessRuleProtection(false, true); // разрешаем наследование правил безопасности
        Directory.SetAccessControl(path, security);

        SetAccessControls(path, AdminsSid.Value, progress);
      }
    }


    /// <summary>
    /// Disposing disables the three privileges. If any of them cannot be changed, Dispose throws
    /// ApplicationException.
    /// </summary>
    struct LowerProcessPrivilegesDisposable : IDisposable
    {
      void IDisposable.Dispose()
      {
        ChangeProcessPrivileges(false);
      }
    }
  }
}
