/*
 * Exposes the active account of the shared account manager and turns every property change on that
 * manager into one parameterless event. The static constructor captures the manager and subscribes
 * once, so the first access to any member of this class wires up the notification.
 */
using Welnovel.Account;

namespace Welnovel.Panel.Profile.Helpers
{
	public static class AccountsHelper
	{
		private static readonly AccountManager Manager;

		static AccountsHelper()
		{
			Manager = AccountManager.Instance;
			// Any property change on the manager raises the event, not only a change of the active
			// account.
			AccountManager.Instance.PropertyChanged += (sender , args) => RaiseActiveAccountChanged();
		}

		public static event System.Action ActiveAccountChanged;

		private static void RaiseActiveAccountChanged()
		{
			// Copying the delegate to a local first keeps the null check and the call on the same
			// handler list.
			var handler = ActiveAccountChanged;
			if(handler != null) handler();
		}

		public static Account.Account ActiveAccount
		{
			get { return Manager.Active; }
		}
	}
}
