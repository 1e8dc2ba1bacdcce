/*
 * Loads and saves the TDS mode list as a serialized string in peripheral storage, and defines the
 * folders and file names for mode and config files. Load first reads the unprefixed key, falls
 * back to the prefixed one, and adds a default mode if both yield nothing, so it ends with at
 * least one mode. Save writes to the unprefixed key, which Load tries first.
 */
using System;
using System.Reflection;
using Welnovel.Panel.Common.Primitives.Helpers;
using System.IO;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.SimplePM3;
using Welnovel.Periphery.TDS2.Properties;

namespace Welnovel.Periphery.TDS2
{
    using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
    public static class TdsStorage
    {
        public static void Load(this TdsModes modes, IPeripheralStorage storage, string prefix,
            Instrument instrument)
        {
            // Cleared first, so the previous modes are gone even when nothing can be read.
            modes.Clear();
            var tdsModes = Serializer.DeserializeFromString<TdsModes>(storage[ModesStorageName]) ?? Serializer.DeserializeFromString<TdsModes>(storage[ModesStorageName + prefix]);
            if(tdsModes != null)
                foreach (var tdsMode in tdsModes)
                    modes.Add(tdsMode);

            if (modes.Count == 0)
                modes.Add(new TdsMode() { Id = "{96023b5d-53d9-4311-b24d-003069bdd85b}", Name = TdsMode.DefaultModeName});
        }

        public static void Save(this TdsModes modes, IPeripheralStorage storage, string prefix)
        {
            storage[ModesStorageName] = Serializer.SerializeToStrig(modes);
        }

        private const string ModeExtension = ".tdsmod";
        private const string ConfigExtension = ".tdscfg";

        private const string ConfigStorageName = "TDSA_Config_{44c28046-2773-4bd4-995c-22874b2f23b3}";
        private const string ModesStorageName = "TDSA_Modes_{5e955fe5-1f3a-4346-9dc9-98c9036e20fb}";

        /// <summary>
        /// Resolved once, on first use of the class: the common application data folder, then
        /// Welnovel, the entry executable's name without extension, and the calling assembly's
        /// name.
        /// </summary>
        private static readonly string StorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Welnovel", Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase), Assembly.GetCallingAssembly().GetName().Name);

        private static readonly string ModeFolder = Path.Combine(StorageFolder, "Mode");

        private static readonly string ConfigFolder = Path.Combine(StorageFolder, "Config");

        private static readonly string ConfigFileName = Path.Combine(ConfigFolder, "Config" + ConfigExtension);
    }
}
