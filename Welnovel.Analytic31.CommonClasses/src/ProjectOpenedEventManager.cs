/*
 * Weak event manager for IProjectProvider.Opened. AddListener and RemoveListener go through one
 * shared manager, which subscribes to each provider and passes every Opened event to registered
 * IWeakEventListener objects through DeliverEvent. A provider therefore does not keep its
 * listeners alive.
 */
using System.Windows;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ProjectOpenedEventManager : WeakEventManager
    {
        public static void AddListener(IProjectProvider source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(IProjectProvider source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private void ProjectOpened(object sender, ProjectOpenedEventArgs args)
        {
            DeliverEvent(sender, args);
        }

        /// <summary>
        /// WeakEventManager calls StartListening when a source gets its first listener and
        /// StopListening when it has none left, so each provider is subscribed once.
        /// </summary>
        protected override void StartListening(object source)
        {
            ((IProjectProvider)source).Opened += ProjectOpened;
        }

        protected override void StopListening(object source)
        {
            ((IProjectProvider)source).Opened -= ProjectOpened;
        }

        /// <summary>
        /// Returns the manager registered for this type, creating and registering one on first use
        /// so all calls share it.
        /// </summary>
        private static ProjectOpenedEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(ProjectOpenedEventManager);
                var manager = (ProjectOpenedEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new ProjectOpenedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }
    }
}
