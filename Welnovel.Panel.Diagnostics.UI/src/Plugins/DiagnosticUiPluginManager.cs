/*
 * Finds every concrete class in the plugin interface's own assembly that implements it, creates
 * one instance of each through its parameterless constructor, and keeps that array in a static
 * field. The scan runs on the first call; later calls return the same cached array. Lookup by id
 * walks the cached array in order.
 */
using System.Linq;

namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Менеджер плагинов.
    /// </summary>
    internal static class DiagnosticUiPluginManager
    {
        private static IDiagnosticUIPlugin[] _plugins;

        /// <summary>
        /// Поулчить все плагины.
        /// </summary>
        public static IDiagnosticUIPlugin[] GetPlugins()
        {
            if (_plugins != null)
            {
                return _plugins;
            }

            _plugins =
                System.Reflection.Assembly.GetAssembly(typeof (IDiagnosticUIPlugin))
                    .GetTypes()
                    .Where(
                        t =>
                            typeof (IDiagnosticUIPlugin).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                    .ToArray()
                    .Select(System.Activator.CreateInstance)
                    .OfType<IDiagnosticUIPlugin>()
                    .ToArray();
            return _plugins;
        }


        /// <summary>
        /// Найти плагин по <paramref name="id"/>.
        /// </summary>
        /// <param name="id">Идентификатор параметра.</param>
        /// <returns>Плагин.</returns>
        public static IDiagnosticUIPlugin GetPlugin(string id)
        {
            // Returns null when no plugin has this id; if two plugins share an id, the first in
            // the array wins. The comparison is ordinal and case-sensitive.
            return GetPlugins().FirstOrDefault(p => p.Id == id);
        }
    }
}
