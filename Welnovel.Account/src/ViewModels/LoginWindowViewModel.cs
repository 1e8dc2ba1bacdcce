/*
 * Backs the login dialog: it lists the stored account names, preselects the active account and
 * offers login, logout and edit-users commands. The commands receive the window itself as their
 * parameter. Login reads the password through IPasswordHelper, and both login and edit-users close
 * the window through DialogResult. Holding Shift skips the close, so the dialog stays open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Welnovel.Account.Helpers;

namespace Welnovel.Account.ViewModels
{
    class LoginWindowViewModel : NotifyPropertyChanged
    {
        static void CloseWindow(object obj, bool result)
        {
            // With Shift held the window stays open, for example to switch users again.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) return;
            var window = obj as Window;
            if (window == null) return;
            window.DialogResult = result;
        }

        #region Accounts

        public static AccountManager AccountManager
        {
            get { return AccountManager.Instance; }
        }

        /// <summary>
        /// The accounts are loaded once, when the view model is built, and the names are projected
        /// from that collection on each enumeration.
        /// </summary>
        readonly IEnumerable<string> _accounts
            = AccountManager.Accounts.Select(account => account.Name);

        public IEnumerable<string> Accounts
        {
            get { return _accounts; }
        }

        string _selectedAccount;
        public string SelectedAccount
        {
            get { return _selectedAccount; }
            set { SetProperty(ref _selectedAccount, value); }
        }

        #endregion

        #region LoginUser

        /// <summary>
        /// Returns a new command on each read. It can run only when a name is selected.
        /// </summary>
        public ICommand LoginUser
        {
            get
            {
                return new Command(
                    OnLoginUser,
                    obj => !string.IsNullOrEmpty(SelectedAccount));
            }
        }

        /// <summary>
        /// obj must be the window, which implements IPasswordHelper. A failed login leaves the
        /// dialog open.
        /// </summary>
        void OnLoginUser(object obj)
        {
            var pwHelper = obj as IPasswordHelper;
            if (pwHelper == null) return;
            if (!AccountManager.Login(SelectedAccount, pwHelper.Password)) return;
            CloseWindow(obj, true);
        }

        #endregion

        #region LogoutUser

        public ICommand LogoutUser
        {
            get
            {
                return new Command(
                    OnLogoutUser,
                    obj => AccountManager.Active != null);
            }
        }

        void OnLogoutUser(object obj)
        {
            AccountManager.Logout();
            // Clearing the selection disables LoginUser until a name is chosen.
            SelectedAccount = null;
        }

        #endregion

        #region EditUsers

        /// <summary>
        /// Enabled under CheckPermissions' rules, so it also passes when no accounts exist or no
        /// account holds ManageUsers.
        /// </summary>
        public ICommand EditUsers
        {
            get
            {
                return new Command(
                    OnEditUsers,
                    obj => AccountManager.CheckPermissions(Permissions.ManageUsers));
            }
        }

        static void OnEditUsers(object obj)
        {
            // The dialog is closed with false first. The manager executable next to this assembly
            // starts only if the file exists, and nothing waits for it.
            CloseWindow(obj, false);
            var startInfo = new ProcessStartInfo(
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Welnovel.Account.Manager.exe"));
            if (File.Exists(startInfo.FileName)) Process.Start(startInfo);
        }

        #endregion

        /// <summary>
        /// The active account, if any, is preselected.
        /// </summary>
        public LoginWindowViewModel()
        {
            var account = AccountManager.Active;
            SelectedAccount = account != null ? account.Name : null;
        }
    }
}
