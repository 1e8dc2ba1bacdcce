/*
 * Adapts GroupProcessSettings.SettingsChanged to the WPF weak event pattern, so listeners are
 * reached through IWeakEventListener.ReceiveWeakEvent without the settings object keeping them
 * alive. The static AddListener and RemoveListener go through a lazily registered CurrentManager.
 * WeakEventManager calls StartListening when a source gets its first listener and StopListening
 * when its last one leaves, and SettingsChanged forwards each raised event with this type as
 * managerType.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    public class SettingsChangedEventManager : WeakEventManager
    {
        public static void AddListener(GroupProcessSettings source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }
        public static void RemoveListener(GroupProcessSettings source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }
        void SettingsChanged(object sender, PropertyChangedEventArgs args)
        {
            DeliverEvent(sender, args);
        }

        /// <summary>
        /// The cast requires every registered source to be a GroupProcessSettings, which the typed
        /// AddListener ensures.
        /// </summary>
        protected override void StartListening(object source)
        {
            ((GroupProcessSettings)source).SettingsChanged += SettingsChanged;
        }

        protected override void StopListening(object source)
        {
            ((GroupProcessSettings)source).SettingsChanged -= SettingsChanged;
        }

        /// <summary>
        /// Looks up the manager registered for this type and creates and registers one on first
        /// use, so later calls share it.
        /// </summary>
        static SettingsChangedEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(SettingsChangedEventManager);
                var manager = (SettingsChangedEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new SettingsChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

    }
}
