/*
 * Process-wide entry point, built by the static constructor on first use of any member. It creates
 * the connector, both storages and Settings, then connects Settings to settings.xml under the
 * common root folder, which loads the file and starts watching that folder.
 */
using System.IO;

namespace Welnovel.CommonSettingsLibrary
{
    public static class CSLStorage
    {
        /// <summary>
        /// Empty; calling it only forces the static constructor to run.
        /// </summary>
        public static void Init()
        {
        }

        private static readonly CSLFileConnector FileConnector;

        static CSLStorage()
        {
            FileConnector = new CSLFileConnector();
            UniversalStorage = new CSLUniversalStorage();
            GLPUniversalStorage = new CSLUniversalStorage();
            Settings = new CSLSettings(UniversalStorage);
            ConnectToFile(Settings, Path.Combine(CSLCommon.RootFolder, "settings.xml"));
        }

        public static CSLUniversalStorage UniversalStorage { get; private set; }
        public static CSLUniversalStorage GLPUniversalStorage { get; private set; }
        public static CSLSettings Settings { get; private set; }

        public static void ConnectToFile(IFileConnectorObject obj, string fileName)
        {
            FileConnector.ConnectToFile(obj, fileName);
        }
    }
}
