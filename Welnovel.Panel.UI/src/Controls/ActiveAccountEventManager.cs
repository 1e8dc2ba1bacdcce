/*
 * Relays the static AccountsHelper.ActiveAccountChanged event to listeners through WPF's weak
 * event pattern, so the static event holds no strong reference to them. Listeners register against
 * a null source. The base class calls StartListening and StopListening to hook and unhook the
 * static event as listeners come and go.
 */
using System;
using System.Windows;
using Welnovel.Panel.Profile.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class ActiveAccountEventManager : WeakEventManager
    {
        public static ActiveAccountEventManager CurrentManager
        {
            get
            {
                var managerType = typeof (ActiveAccountEventManager);
                var manager = GetCurrentManager(managerType) as ActiveAccountEventManager;
                if (manager == null)
                {
                    manager = new ActiveAccountEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void AddListener(IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(null, listener);
        }

        public static void RemoveListener(IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(null, listener);
        }


        protected override void StartListening(object source)
        {
            AccountsHelper.ActiveAccountChanged += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            AccountsHelper.ActiveAccountChanged -= DeliverEvent;
        }

        /// <summary>
        /// Matches the event's parameterless signature and forwards it, with a null sender and
        /// empty args, to each registered listener's ReceiveWeakEvent.
        /// </summary>
        private void DeliverEvent()
        {
            DeliverEvent(null, EventArgs.Empty);
        }
    }
}
