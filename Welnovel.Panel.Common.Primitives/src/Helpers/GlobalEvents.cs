/*
 * Serves as a process-wide event hub: RaiseEvent calls the OnEvent handlers synchronously on the
 * caller's thread and does nothing when there are no subscribers.
 */
using System;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class GlobalEvents
    {
        public const string PauseScheduler = "PauseScheduler";

        public static void RaiseEvent(string name, object value)
        {
            OnEvent?.Invoke(name,value);
        }
        public static event Action<string, object> OnEvent;
    }
}
