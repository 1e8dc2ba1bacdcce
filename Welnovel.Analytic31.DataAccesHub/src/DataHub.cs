using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileDataAcces;

namespace Welnovel.Analytic31.DataAccesHub
{
    /// <summary>
    /// Hub to access stored data
    /// </summary>
    public static class DataHub
    {
        /// <summary>
        /// Registered factories in priority order; every lookup below takes the first that matches,
        /// so order decides which store wins.
        /// </summary>
        private static readonly List<IDataStoreFactory> Stores;

        static DataHub()
        {
            Stores = new List<IDataStoreFactory>();
            Stores.Add(new FileStoreFactory());
        }

        /// <summary>
        /// Create the default store for the application
        /// </summary>
        public static IDataStore CreateDefaultStore()
        {
            // First() throws if the list is empty; the default store is the first registered
            // factory, created with a null identifier.
            return Stores.First().CreateDataStore(null);
        }


        /// <summary>
        /// Get a store based on a string identifier
        /// </summary>
        public static IDataStore CreateStore(string providerString)
        {
            // Returns null rather than throwing when no factory claims the identifier.
            var provider = Stores.FirstOrDefault(a=>a.CheckSupport(providerString));

            return provider == null ? null : provider.CreateDataStore(providerString);
        }

        /// <summary>
        /// Clean a string to be valid regardless of store
        /// </summary>
        public static string CleanString(string providerString)
        {
            // Null or empty input is returned unchanged without asking any factory.
            if (string.IsNullOrEmpty(providerString)) return providerString;
            var provider = Stores.FirstOrDefault(a => a.CheckSupport(providerString));

            // Strings no factory supports are returned unchanged.
            return provider == null ? providerString : provider.CleanString(providerString);
        }

        /// <summary>
        /// Returns true if this folder is protected
        /// </summary>
        public static bool IsProtectedFolder(string folderName)
        {
            if (string.IsNullOrEmpty(folderName)) return false;

            // Plain prefix match, case-insensitive, so any name beginning with the root counts as
            // protected.
            return folderName.StartsWith(Paths.Root, System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Create a copy of a data provider with the correct data store
        /// </summary>
        public static IDataProvider CreateDataProvider(IDataProvider dataProvider)
        {
            // The first factory that returns a non-null provider wins; null means none could
            // handle it.
            foreach (var s in Stores)
            {
                var r = s.CreateDataProvider(dataProvider);
                if (r != null) return r;
            }

            return null;
        }

        public static IDataProvider CreateDataProvider(string providerString)
        {
            var provider = Stores.FirstOrDefault(a => a.CheckSupport(providerString));

            return provider == null ? null : provider.CreateDataProvider();
        }

    }
}
