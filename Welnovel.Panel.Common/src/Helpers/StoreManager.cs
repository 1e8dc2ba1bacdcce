/*
 * Static broadcaster for settings saves. StoreSettings logs who asked, raises NeedStoreSettings
 * with the sender, then raises SettingsStored with the profile. As a result, every handler of the
 * first event finishes before any handler of the second runs.
 */
using System;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    public class StoreManager
    {
        public static event Action<object> NeedStoreSettings;

        protected static void RaiseStoreSettings(object obj)
        {
            var ss = NeedStoreSettings;
            if (ss != null) ss(obj);
        }

        public static event Action<object> SettingsStored;

        private static void RaiseSettingsStored(object profile)
        {
            var stored = SettingsStored;
            if (stored != null) stored(profile);
        }

        private StoreManager()
        {
        }

        private static object _sync = new object();

        public static void StoreSettings(object sender, object profile)
        {
            // Concurrent save requests are serialized, and all handlers run while this lock is
            // held.
            lock (_sync)
            {
                EventsLogger.Info("StoreManager", "Сохраняем настройки по просьбе {0}", sender);
                RaiseStoreSettings(sender);
                RaiseSettingsStored(profile);
            }
        }
    }
}
