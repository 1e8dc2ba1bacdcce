/*
 * Exposes the account manager's active account and re-raises its property changes as
 * ActiveAccountChanged. The static constructor subscribes once, so every PropertyChanged fires the
 * event, not just changes to Active. ActiveAccount reads Manager.Active again on each access.
 */
using System;
using Welnovel.Account;

namespace Welnovel.Panel.TaskManager.Helpers
{
    public static class AccountsHelper
    {
        private static readonly AccountManager Manager; 
        

        static AccountsHelper()
        {
            Manager = AccountManager.Instance;
            AccountManager.Instance.PropertyChanged += (sender, args) => RaiseActiveAccountChanged();
        }

        public static event Action ActiveAccountChanged;

        private static void RaiseActiveAccountChanged()
        {
            var handler = ActiveAccountChanged;
            if (handler != null) handler();
        }

        public static Account.Account ActiveAccount
        {
            get
            {
                return Manager.Active;
            }
        }
    }
}
