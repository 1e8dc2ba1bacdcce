/*
 * Finds, once, every concrete IDiagnosticUIPlugin type in this assembly and keeps one instance of
 * each. Lookups then match plugins by Id.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Diagnostics.Process.UI.Plugins
{
    internal static class DiagnosticUiPluginManager
    {
        private static IDiagnosticUIPlugin[] _plugins;

        public static IDiagnosticUIPlugin[] GetPlugins()
        {
            if (_plugins != null) return _plugins;

            // Activator.CreateInstance needs a public parameterless constructor on each type
            // found. A class without one throws here, and the cache stays empty until the next
            // call.
            _plugins = Assembly.GetAssembly(typeof(IDiagnosticUIPlugin))
                .GetTypes()
                .Where(t => typeof(IDiagnosticUIPlugin).IsAssignableFrom(t) &&
                            !t.IsAbstract &&
                            !t.IsInterface)
                .ToArray()
                .Select(Activator.CreateInstance)
                .OfType<IDiagnosticUIPlugin>()
                .ToArray();

            return _plugins;
        }

        /// <summary>
        /// Returns null when no plugin has the id. When two plugins share an id, the first in
        /// GetTypes order wins.
        /// </summary>
        public static IDiagnosticUIPlugin GetPlugin(string id) => GetPlugins().FirstOrDefault(p => p.Id == id);
    }

}
