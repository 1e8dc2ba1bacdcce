/*
 * Holds one lazily created shared instance with the logged-in user name and active account;
 * setters pass through SetProperty with the property name so bindings see changes.
 */
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    public class AccountsFlagsHelper : NotifyPropertyChanged
    {
        private static AccountsFlagsHelper _instance;
        private string _loggedUserName;
        private object _activeAccount;
      
        private AccountsFlagsHelper() 
        {
        }

        public string LoggedUserName
        {
            get { return _loggedUserName; }
            set { SetProperty(ref _loggedUserName, value, "LoggedUserName"); }
        }

        public object ActiveAccount
        {
            get { return _activeAccount; }
            set { SetProperty(ref _activeAccount, value, "ActiveAccount"); }
        }

        public static AccountsFlagsHelper Instance
        {
            // The instance is created on first read; the private constructor makes this the only
            // way to obtain one.
            get { return _instance ?? (_instance = new AccountsFlagsHelper()); }
        }

    }
}
