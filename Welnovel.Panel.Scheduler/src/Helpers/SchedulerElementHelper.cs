using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.Helpers
{
    /// <summary>
    /// Поиск элементов планировщика вверх по цепочке Parent (задача - событие - планировщик - менеджер).
    /// </summary>
    public static class SchedulerElementHelper
    {
        /// <summary>
        /// Ближайший родительский элемент типа T или null.
        /// </summary>
        public static T GetParent<T>(this SchedulerElement element) where T : class
        {
            for (var parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
            {
                var result = parent as T;
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
