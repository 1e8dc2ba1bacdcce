/*
 * Forwards PanelLog.Details.LastMessageChanged to weakly held listeners, so subscribing does not
 * keep a listener alive. One manager for the type is created on first use and stored through
 * SetCurrentManager; every listener is registered with a null source, so all share one list.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System.Windows;

	using Panel.Common;

    /// <summary>
    /// Объект, распространяющий события, сообщения, которые сгенерированы объектом <see cref="PanelLog"/>
    /// </summary>
    class PanelLogEventManager : WeakEventManager
    {
        public static PanelLogEventManager CurrentManager
        {
            get
            {
                var manager = GetCurrentManager(typeof(PanelLogEventManager)) as PanelLogEventManager;

                if (manager == null)
                {
                    manager = new PanelLogEventManager();

                    SetCurrentManager(typeof(PanelLogEventManager), manager);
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

        /// <summary>
        /// WeakEventManager calls this when the first listener for a source is added, which hooks
        /// the static log event; StopListening unhooks it.
        /// </summary>
        protected override void StartListening(object source)
        {
			PanelLog.Details.LastMessageChanged += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
			PanelLog.Details.LastMessageChanged -= DeliverEvent;
        }

        private void DeliverEvent(LogMessage message)
        {
            // Wraps the message in LogMessageEventArgs and delivers it with a null sender,
            // matching the null source the listeners were added under.
            DeliverEvent(null, new LogMessageEventArgs()
            {
                LogMessage = message
            });
        }
    }
}
