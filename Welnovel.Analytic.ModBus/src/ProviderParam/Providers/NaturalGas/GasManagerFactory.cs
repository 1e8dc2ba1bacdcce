/*
 * Hands out one shared GasManager per report file path, so every provider reading the same file
 * shares one watcher and one parsed copy.
 */
using System.Collections.Concurrent;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasManagerFactory
    {
        private static GasManagerFactory _instance;

        public static GasManagerFactory Instance
        {
            get { return _instance ?? (_instance = new GasManagerFactory()); }
        }

        private readonly ConcurrentDictionary<string, GasManager> _gasManagers = new ConcurrentDictionary<string, GasManager>();

        private GasManagerFactory() { }

        /// <summary>
        /// Returns null when there are no settings or no FilePath. Otherwise it creates the manager
        /// on first request and caches it for the life of the process. The key is the exact path
        /// string, compared case-sensitively, so "a.xml" and "A.xml" get separate managers.
        /// </summary>
        public GasManager this[NaturalGasModBusProviderSettings key]
        {
            get
            {
                if (key == null)
                    return null;
                if (key.FilePath == null)
                    return null;
                GasManager manager;
                if (!_gasManagers.TryGetValue(key.FilePath, out manager))
                    _gasManagers[key.FilePath] = manager = new GasManager(key.FilePath);
                return manager;
            }
        }
    }
}
