/*
 * Fills a Passport's analyst field from the active account and locks the field once it has done
 * so. The control registers with ActiveAccountEventManager on load. Whenever the active account
 * changes, it reruns the same update on its dispatcher thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Account;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Profile.Passport;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for PassportControl.xaml
    /// </summary>
    public partial class PassportControl : IWeakEventListener
    {
        public PassportControl()
        {
            InitializeComponent();
        }

        private void PassportControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing first keeps a control that loads more than once from being registered
            // twice.
            ActiveAccountEventManager.RemoveListener(this);
            ActiveAccountEventManager.AddListener(this);
            UpdateUserName();
        }

        private void ActiveChanged()
        {
            Dispatcher.Invoke((Action) UpdateUserName);
        }

        private void UpdateUserName()
        {
            TbxAnalyst.IsEnabled = true;
            var account = AccountsHelper.ActiveAccount;
            if (account == null) return;

            var passport = DataContext as Passport;
            if (passport == null) return;

            // An analyst name that matches no known account is kept and stays editable; an empty
            // or known name is replaced by the active account's name and locked.
            if (!string.IsNullOrEmpty(passport.Analyst) &&
                AccountManager.Instance.Accounts.All(a => a.Name != passport.Analyst))
                return;

            passport.Analyst = account.Name;

            TbxAnalyst.IsEnabled = false;
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            ActiveChanged();
            return true;
        }
    }
}
