/*
 * Turns the power service's callback contract into .NET events: ShutDown raises OnShutDown,
 * UpdateStatus passes its PowerItem to StatusUpdated, and SettingsChanged raises OnTimeOutChanged.
 */
using System;
using Welnovel.Panel.UI.PowerServiceReference;

namespace Welnovel.Panel.UI.Power
{
    class PowerServiceClient : IPowerServiceCallback
    {
        public void ShutDown()
        {
            RaiseOnShutDown();
        }

        public void UpdateStatus(PowerItem powerItem)
        {
            RaiseStatusUpdated(powerItem);
        }

        public void SettingsChanged()
        {
            RaiseOnTimeOutChanged();
        }

        public event Action<PowerItem> StatusUpdated;
        protected virtual void RaiseStatusUpdated(PowerItem status)
        {
            // Copying the delegate to a local before the null check stops a concurrent unsubscribe
            // from nulling it between the check and the call; handlers run synchronously on the
            // callback's thread.
            var handler = StatusUpdated;
            if (null != handler) handler(status);
        }

        public event Action OnShutDown;

        protected virtual void RaiseOnShutDown()
        {
            var handler = OnShutDown;
            if (null != handler) handler();
        }

        public event Action OnTimeOutChanged;
        protected virtual void RaiseOnTimeOutChanged()
        {
            var handler = OnTimeOutChanged;
            if (null != handler) handler();
        }
    }
}
