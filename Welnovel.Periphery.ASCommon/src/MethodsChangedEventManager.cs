/*
 * Delivers IMethodStorage.OnRefreshed to listeners through the WPF weak event pattern, so a
 * storage does not keep its listeners alive. AddListener and RemoveListener register with a single
 * manager instance, which attaches its own handler to each source and forwards every event with
 * DeliverEvent. MethodStorageHelper looks up a method by Id in a typed storage.
 */
using System;
using System.Linq;
using System.Windows;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Handles OnRefreshed of MethodStorage as a weak event.
    /// </summary>
    public class MethodsChangedEventManager : WeakEventManager
    {
        #region Public Methods

        public static void AddListener(
            IMethodStorage source,
            IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            IMethodStorage source,
            IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        #endregion

        #region Private Methods

        private void StorageRefreshed(object sender, EventArgs args)
        {
            // Passes the event on to every listener still registered for this source.
            DeliverEvent(sender, args);
        }
        /// <summary>
        /// Called by WeakEventManager when a source gets its first listener; StopListening detaches
        /// the handler when listening to that source ends.
        /// </summary>
        protected override void StartListening(Object source)
        {
            ((IMethodStorage)source).OnRefreshed += StorageRefreshed;
        }

        protected override void StopListening(Object source)
        {
            ((IMethodStorage)source).OnRefreshed -= StorageRefreshed;
        }

        /// <summary>
        /// Shared per manager type, so all storages and listeners go through the same instance.
        /// </summary>
        private static MethodsChangedEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(MethodsChangedEventManager);
                var manager = (MethodsChangedEventManager)
                              GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new MethodsChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        #endregion
    }

    public static class MethodStorageHelper
    {
        public static T GetMethod<T>(String methodId, Panel.Peripheral.Common.IPeripheralDevice device, ASMethodStorage<T> storage) where T : BasePeripheryMethod, new()
        {
            // Returns the first method whose Id matches, or null.
            return storage.Methods.FirstOrDefault(a => a.Id == methodId);
        }

    }
}
