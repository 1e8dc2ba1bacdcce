/*
 * Republishes the account manager's active account through a static property and turns every
 * property change the manager reports into the parameterless ActiveAccountChanged event.
 */
using System;
using Welnovel.Account;
using Welnovel.Account.Helpers;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public static class AccountsHelper
    {
        /// <summary>
        /// События активации учетной записи
        /// </summary>
        public static event Action ActiveAccountChanged;

        /// <summary>
        /// Subscribes once, on first use of the type; any property change on the manager raises the
        /// event, not only a new active account.
        /// </summary>
        static AccountsHelper()
        {
            Manager = AccountManager.Instance;
            ((NotifyPropertyChanged)AccountManager.Instance).PropertyChanged += (sender, args) => RaiseActiveAccountChanged();
        }

        private static void RaiseActiveAccountChanged()
        {
            var handler = ActiveAccountChanged;
            if (handler != null)
            {
                handler();
            }
        }

        public static Welnovel.Account.Account ActiveAccount
        {
            get { return Manager.Active; }
        }

        private static readonly AccountManager Manager;
    }
}
