using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2.Helpers
{
    /// <summary>
    /// Keeps the LAS2 modes, programmable modes and configuration in the project storage (XML under
    /// the plugin id). With nothing stored, one default mode of each kind is made.
    /// </summary>
    public static class LASStorage
    {
        /// <summary>
        /// These keys are the stored names, so changing one leaves data saved under the old key
        /// unread.
        /// </summary>
        private const string ModesKey = Plugin.ID + ".Modes";
        private const string ProgModesKey = Plugin.ID + ".ProgModes";
        private const string ConfigKey = Plugin.ID + ".Configuration";

        public static void LoadMode(LASModes modes, IPeripheralStorage storage)
        {
            Load(modes, storage[ModesKey], () => new LASMode { MethodId = LASMode.DefaultModeId, MethodName = Properties.Resources.DefaultModeName });
        }

        public static void LoadProgMode(LASUserModes modes, IPeripheralStorage storage)
        {
            Load(modes, storage[ProgModesKey], () => new LasProgMode { MethodId = LasProgMode.DefaultModeId, MethodName = Properties.Resources.DefaultModeName });
        }

        /// <summary>The stored configuration, or null when the project holds none.</summary>
        public static LASConfiguration LoadConfig(IPeripheralStorage storage)
        {
            var xml = storage[ConfigKey];
            // Both null and empty text give null rather than a default configuration.
            return string.IsNullOrEmpty(xml) ? null : xml.FromXmlString<LASConfiguration>();
        }

        public static void SaveMode(LASModes modes, IPeripheralStorage storage)
        {
            storage[ModesKey] = modes.ToXmlString();
        }

        public static void SaveProgMode(LASUserModes modes, IPeripheralStorage storage)
        {
            storage[ProgModesKey] = modes.ToXmlString();
        }

        public static void SaveConfig(LASConfiguration configuration, IPeripheralStorage storage)
        {
            storage[ConfigKey] = configuration.ToXmlString();
        }

        private static void Load<TModes, TMode>(TModes modes, string xml, System.Func<TMode> createDefault)
            where TModes : ICollection<TMode>, new()
        {
            // The caller's collection is cleared and refilled rather than replaced, so existing
            // references to it see the loaded modes.
            modes.Clear();
            if (!string.IsNullOrEmpty(xml))
            {
                foreach (var mode in xml.FromXmlString<TModes>())
                {
                    modes.Add(mode);
                }
            }
            // A stored but empty list also gets the default mode, so the collection never comes
            // back empty.
            if (modes.Count == 0)
            {
                modes.Add(createDefault());
            }
        }
    }
}
