using System;
using System.DirectoryServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using Welnovel.Chromatogram.Manager.Helpers;

namespace Welnovel.Chromatogram.Manager
{
    /// <summary>
    /// Защищённая учётная запись GLP: файлы проектов принадлежат ей, и программы работают с ними,
    /// выступая от её имени. Пароль хранится зашифрованным (DPAPI, уровень компьютера) в
    /// HKLM\Software\Welnovel\GLP.
    /// </summary>
    public static class SecureUser
    {
        public const string UserName = "WelnovelGLP";
        private const string KeyName = @"Software\Welnovel\GLP";
        private const string ValueName = "SecureUser";

        /// <summary>Защищённая учётная запись заведена</summary>
        public static bool IsExists
        {
            get { return StoredPassword != null; }
        }

        /// <summary>Текущий пользователь - администратор компьютера</summary>
        public static bool IsCurrentUserAdmin
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>Заводит учётную запись (или меняет её пароль) и сохраняет пароль</summary>
        public static string Password
        {
            set
            {
                using (var computer = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
                {
                    DirectoryEntry user;
                    try
                    {
                        user = computer.Children.Find(UserName, "user");
                    }
                    catch (Exception)
                    {
                        user = computer.Children.Add(UserName, "user");
                    }
                    using (user)
                    {
                        user.Invoke("SetPassword", value);
                        user.CommitChanges();
                    }
                }
                using (var key = Registry.LocalMachine.CreateSubKey(KeyName))
                    key.SetValue(ValueName, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.LocalMachine)));
            }
        }

        private static string StoredPassword
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(KeyName))
                {
                    var value = key == null ? null : key.GetValue(ValueName) as string;
                    return value == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.LocalMachine));
                }
            }
        }

        /// <summary>
        /// Выступает от имени защищённой учётной записи; пока она не заведена, работа идёт от
        /// своего имени.
        /// </summary>
        /// <param name="throwOnError">false - при неудаче входа работа продолжается от своего имени</param>
        public static IDisposable Impersonate(bool throwOnError = true)
        {
            try
            {
                var password = StoredPassword;
                if (password == null)
                    return new Context(null);
                return new Impersonation(UserName, password);
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
                return new Context(null);
            }
        }

        /// <summary>Выступает от имени защищённой учётной записи, если она заведена и вход удался</summary>
        public static IDisposable TryImpersonate()
        {
            return Impersonate(false);
        }

        /// <summary>Возвращает процессу его собственную учётную запись до вызова Dispose</summary>
        public static IDisposable DeImpersonate()
        {
            try
            {
                return new Context(WindowsIdentity.Impersonate(IntPtr.Zero));
            }
            catch (Exception)
            {
                return new Context(null);
            }
        }

        private class Context : IDisposable
        {
            private readonly WindowsImpersonationContext _context;

            public Context(WindowsImpersonationContext context)
            {
                _context = context;
            }

            public void Dispose()
            {
                if (_context != null)
                    _context.Undo();
            }
        }
    }
}
