/*
 * Tracks which account is logged in across processes by writing the active account's FullHash into
 * a named shared-memory block, while a second block caches that account's certificate as PFX
 * bytes. Active is never cached locally: every read reloads the accounts from the registry and
 * looks for the matching FullHash, clearing both blocks when none matches, so saving a change to
 * the active account or deleting it logs that account out. Login checks the password, sets Active
 * and opens the certificate, and a background timer logs out after the configured idle minutes.
 * Instance creates the single manager lazily.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Welnovel.Account.Helpers;
using Welnovel.Account.Properties;
using Welnovel.Account.Views;

namespace Welnovel.Account
{
    public sealed class AccountManager : NotifyPropertyChanged
    {
        const string ActiveProp = "Active";
        const string AutoLogoutTimeProp = "AutoLogoutTime";
        
        /// <summary>
        /// The handler gets the activity and a text, which defaults to the active account's name.
        /// </summary>
        public event Action<AccountActivity, string> AccountChanged;
        internal void RaiseAccountChanged(AccountActivity activity, string info = null)
        {
            // Copied to a local, so an unsubscribe between the null check and the call cannot
            // leave a null handler.
            var handler = AccountChanged;
            if (handler == null) return;
            if (info == null)
            {
                var active = Active;
                info = active != null ? active.Name : null;
            }
            handler(activity, info);
        }

        public Accounts Accounts
        {
            // Each read loads a new collection from the registry. Changes to the returned object
            // are lost unless Save is called on it, and Load's InvalidDataException reaches the
            // caller.
            get { return Accounts.Load(); }
        }

        #region Active

        /// <summary>
        /// The hash block holds a 4-byte length plus the 20-byte SHA-1 FullHash. A certificate must
        /// fit in 16 KiB minus its 4-byte length prefix.
        /// </summary>
        readonly SharedMemory _sharedAccountHash = new SharedMemory("Welnovel.AccountHash", 256);
        readonly SharedMemory _sharedCertificate = new SharedMemory("Welnovel.Certificate", 1024*16);

        Account GetActiveInternal(Accounts accounts = null)
        {
            var sharedAccountHash = _sharedAccountHash.Buffer;
            // An empty buffer means nobody is logged in. SharedMemory.Buffer also returns empty
            // when a read fails.
            if (sharedAccountHash.Length == 0) return null;
            // The accounts parameter lets CheckPermissions reuse one registry load.
            // SingleOrDefault throws if two accounts have identical data and therefore the same
            // FullHash.
            var account = (accounts ?? Accounts).SingleOrDefault(item => 
                item.FullHash.SequenceEqual(sharedAccountHash));
            // The stored hash matches no account, for example after the account was edited or
            // removed in another process. Clearing both blocks makes every process see a logout.
            if (account == null)
            {
                _sharedAccountHash.Buffer = null;
                _sharedCertificate.Buffer = null;
            }
            return account;
        }

        public Account Active
        {
            get { return GetActiveInternal(); }
            private set
            {
                // The certificate block is cleared on every change so the previous user's
                // certificate does not remain. Login fills it again after setting Active.
                _sharedAccountHash.Buffer = value != null ? value.FullHash : null;
                _sharedCertificate.Buffer = null;
                // The constructor also raises Active whenever the hash block reports Changed.
                RaisePropertyChanged(ActiveProp);
            }
        }

        #endregion

        #region AutoLogoutTime

        /// <summary>
        /// Minutes of input idleness before automatic logout, stored under the Accounts key in
        /// LocalMachine. It reads 60 when the key or value is missing or cannot be read, and zero
        /// or less turns the logout off (see OnTimer).
        /// </summary>
        public int AutoLogoutTime
        {
            get
            {
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(Accounts.RegKey))
                    {
                        // A value that is not a DWORD fails the int cast, and the catch below
                        // turns that into 60.
                        if (key != null) return (int)key.GetValue(AutoLogoutTimeProp, 60);
                    }
                }
                catch
                {
                }
                return 60;
            }
            set
            {
                // Unlike the getter, failures here are not caught. Writing under LocalMachine
                // needs write access to that hive.
                using (var key = Registry.LocalMachine.CreateSubKey(Accounts.RegKey))
                {
                    if (key != null) key.SetValue(AutoLogoutTimeProp, value);
                }
                RaisePropertyChanged(AutoLogoutTimeProp);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 10 seconds.
        /// </summary>
        void OnTimer(object state)
        {
            var autoLogoutTime = AutoLogoutTime;
            if (autoLogoutTime <= 0) return;
            // Idle time is in milliseconds. For example, 60 minutes is 60 × 60000 = 3,600,000 ms.
            if (Native.GetIdleInputTickCount() < autoLogoutTime * 60000) return;
            // Reads the raw buffer instead of Active, which avoids a registry load while nobody is
            // logged in.
            if (_sharedAccountHash.Buffer.Length == 0) return;
            try
            {
                var app = Application.Current;
                if (app != null)
                {
                    // Runs Logout on the application's dispatcher thread, so its event and
                    // property-change handlers run there. Requerying afterwards makes command
                    // buttons evaluate CanExecute again.
                    app.Dispatcher.Invoke((Action)(() =>
                    {
                        Logout();
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
                else
                {
                    // Without a WPF application, the logout runs on the timer thread.
                    Logout();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Owner

        Window _owner;

        /// <summary>
        /// Takes the application's main window as owner the first time one exists, so that its
        /// activation refreshes the bindings. Several entry points call it because MainWindow may
        /// not exist yet when the manager is built.
        /// </summary>
        Window FixOwner()
        {
            if (_owner == null && Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
            }
            return _owner;
        }

        void OnWindowActivated(object sender, EventArgs e)
        {
            // Login state may have changed in another process while the window was inactive.
            RaiseAllPropertyChanged();
        }

        public Window Owner
        {
            get { return FixOwner(); }
            set
            {
                var oldOwner = _owner;
                // SetProperty returns false for an unchanged value, which prevents subscribing the
                // same handler twice.
                if (!SetProperty(ref _owner, value)) return;
                if (oldOwner != null) oldOwner.Activated -= OnWindowActivated;
                if (_owner != null) _owner.Activated += OnWindowActivated;
            }
        }

        #endregion

        AccountManager()
        {
            _sharedAccountHash.Changed += shared => RaisePropertyChanged(ActiveProp);
           
            var timerDueTime = 10 * 1000;
            var timerPeriod = timerDueTime;
            // The first tick is after 10 s and then every 10 s. The field keeps the timer
            // referenced for the lifetime of the singleton, so it is not collected.
            _timer = new System.Threading.Timer(OnTimer, null, timerDueTime, timerPeriod);

            FixOwner();
        }

        static readonly Lazy<AccountManager> LazyInstance = new Lazy<AccountManager>(
            () => new AccountManager());

        public static AccountManager Instance
        {
            get { return LazyInstance.Value; }
        }

        readonly System.Threading.Timer _timer;
        Window _showingLoginWindow;

        public bool Login(string name, string password)
        {
            // Any exception, such as stored accounts that cannot be read or two accounts with the
            // same name, is swallowed and gives false.
            try
            {
                // Names match exactly and case-sensitively.
                var account = Accounts.SingleOrDefault(item => item.Name == name);
                if (account != null && account.CheckPassword(password))
                {
                    // Must come before the certificate is stored, because the Active setter clears
                    // the certificate block.
                    Active = account;
                    if (account.HasCertificate)
                    {
                        // Tries no password first, then the login password. A certificate
                        // protected by another password stays out of the cache, and GetCertificate
                        // asks for its password later.
                        var certificate =
                            DeserializeCertificate(account.Certificate)
                            ?? DeserializeCertificate(account.Certificate, password);
                        if (certificate != null)
                        {
                            _sharedCertificate.Buffer = SerializeCertificate(certificate);
                        }
                    }
                    RaiseAccountChanged(AccountActivity.Login, name);
                    return true;
                }
                // A failed login also logs out whoever was active.
                RaiseAccountChanged(AccountActivity.LoginFailed, name);
                Logout();
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Shows the modal login dialog and returns true only when it closes with true and an
        /// account is active. A dialog already showing makes the call return false at once.
        /// </summary>
        public bool Login()
        {
            if (_showingLoginWindow != null) return false;
            var loginWindow = new LoginWindow();
            var owner = Owner;
            if (loginWindow.IsInitialized && owner != null)
            {
                loginWindow.Owner = owner;
                loginWindow.Icon = owner.Icon;
            }
            try
            {
                _showingLoginWindow = loginWindow;
                // A null dialog result counts as false.
                if (loginWindow.ShowDialog() ?? false) return Active != null;
            }
            finally
            {
                // Cleared in finally so that an exception from the dialog cannot block later
                // logins.
                _showingLoginWindow = null;
            }
            return false;
        }

        public void CancelLogin()
        {
            var loginWindow = _showingLoginWindow;
            // Setting DialogResult closes a window shown with ShowDialog, which makes Login()
            // return false.
            if (loginWindow != null) loginWindow.DialogResult = false;
        }

        public void Logout()
        {
            // Raised before Active is cleared, so the default info is the name of the user who is
            // leaving.
            RaiseAccountChanged(AccountActivity.Logout);
            Active = null;
            FixOwner();
        }

        /// <summary>
        /// With no stored accounts, every permission is granted. Otherwise an active account is
        /// required, and ManageUsers is dropped from the request when no account holds it. For
        /// example, asking for ManageUsers|EditPlan in that case checks only EditPlan, so user
        /// management stays reachable.
        /// </summary>
        public bool CheckPermissions(Permissions permissions)
        {
            FixOwner();
            var accounts = Accounts;
            if (accounts.Count <= 0) return true;
            var active = GetActiveInternal(accounts);
            if (active == null) return false;
            if (permissions.HasFlag(Permissions.ManageUsers))
            {
                if (!accounts.Any(item => item.Permissions.HasFlag(Permissions.ManageUsers)))
                {
                    permissions &= ~Permissions.ManageUsers;
                }
            }
            // HasFlag is true only when every requested bit is set, so a request for no flags
            // passes for any active account.
            return active.Permissions.HasFlag(permissions);
        }

        #region Certificate

        /// <summary>
        /// Returns null for unreadable bytes or a wrong password, while other exception types
        /// propagate. The key is kept in the machine store, persisted and exportable, so
        /// SerializeCertificate can include it in the PFX.
        /// </summary>
        static X509Certificate2 DeserializeCertificate(byte[] bytes, string password = null)
        {
            try
            {
                return new X509Certificate2(bytes, password, X509KeyStorageFlags.MachineKeySet 
                    | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        static byte[] SerializeCertificate(X509Certificate2 certificate)
        {
            // Exported without a password, so DeserializeCertificate can reopen the cache without
            // one.
            return certificate.Export(X509ContentType.Pfx);
        }

        /// <summary>
        /// Looks first in the shared cache, then tries the account's bytes without a password, and
        /// then asks the user for a password.
        /// </summary>
        public X509Certificate2 GetCertificate()
        {
            var account = GetActiveInternal();
            if (account == null) return null;
            if (!account.HasCertificate) return null;
            
            var sharedCertificateBytes = _sharedCertificate.Buffer;
            var certificate = default(X509Certificate2);
            if (sharedCertificateBytes.Length > 0)
            {
                certificate = DeserializeCertificate(sharedCertificateBytes);
                if (certificate != null) return certificate;
            }

            certificate = DeserializeCertificate(account.Certificate);
            // Asks again until a password opens the certificate. Cancelling returns null and
            // leaves the cache empty.
            while (certificate == null)
            {
                var certificatePassword = default(string);
                var owner = Owner;
                if (!InputBox.QueryPassword(owner != null ? owner.Title : string.Empty, Resources.Msg_Password, ref certificatePassword)) return null;
                certificate = DeserializeCertificate(account.Certificate, certificatePassword);
            }
            // Caches the opened certificate so other processes and later calls skip the prompt.
            _sharedCertificate.Buffer = SerializeCertificate(certificate);
            return certificate;
        }

        #endregion

        public void RaiseAllPropertyChanged()
        {
            RaisePropertyChanged();
        }
    }
}
