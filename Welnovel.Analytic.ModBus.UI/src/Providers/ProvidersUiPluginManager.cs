/*
 * Finds provider settings editors by id. On first use it scans the assembly that defines
 * IProviderUiPlugin for concrete classes implementing it, creates one instance of each and caches
 * the array.
 */
using System.Linq;
using System.Reflection;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers
{
    internal static class ProvidersUiPluginManager
    {
        private static IProviderUiPlugin[] _plugins;

        public static IProviderUiPlugin GetPlugin(string id)
        {
            if (_plugins == null)
            {
                _plugins = Assembly.GetAssembly(typeof (IProviderUiPlugin))
                    .GetTypes()
                    .Where(t => typeof (IProviderUiPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                    .Select(t => System.Activator.CreateInstance(t))
                    .OfType<IProviderUiPlugin>()
                    .ToArray();
            }

            // Returns null when no plugin's id matches.
            return _plugins.FirstOrDefault(p => p.id == id);
        }
    }
}
