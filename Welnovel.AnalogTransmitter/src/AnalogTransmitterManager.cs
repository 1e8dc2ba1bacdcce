/*
 * Lazily created singleton that owns one AnalogTransmitter. On first use it loads the transmitter
 * from a settings file, falling back to a new empty one, and caches it. It can then save the
 * transmitter back to the same file. The file path is rebuilt from the command-line options on
 * every access, and its folder is created if missing.
 */
namespace Welnovel.AnalogTransmitter
{
    using Helpers;

    using Panel.Common.Helpers;
    using Panel.Common.Primitives.Helpers;
    using Serializer = Welnovel.AnalogTransmitter.Helpers.Serializer;

    using System.ComponentModel;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Менеджер контроллера
    /// </summary>
    public class AnalogTransmitterManager :INotifyPropertyChanged
    {
        private static AnalogTransmitterManager _instance;
       
        private AnalogTransmitter _analogTransmitter;

        /// <summary>
        /// Reading AnalogTransmitter here loads the settings file, so creating the singleton
        /// already loads the devices and starts their providers. A later call to Initialize repeats
        /// the provider start.
        /// </summary>
        private AnalogTransmitterManager()
        {
            AnalogTransmitter.Initialize();
        }

        /// <summary>
        /// Экземпляр
        /// </summary>
        public static AnalogTransmitterManager Instance
        {
            // The manager is created on the first read of Instance, and every later read returns
            // that same object.
            get { return _instance ?? (_instance = new AnalogTransmitterManager()); }
        }

        /// <summary>
        /// Контроллер
        /// </summary>
        public AnalogTransmitter AnalogTransmitter
        {
            get
            {
                // If Deserialize returns null, a new empty transmitter is used. The result is
                // cached in the field, so the file is read at most once per manager.
                return _analogTransmitter ?? (_analogTransmitter = Serializer.Deserialize<AnalogTransmitter>(TransmitterSettingsPath) ?? new AnalogTransmitter());
            }
        }

        /// <summary>
        /// Инициализировать
        /// </summary>
        public void Initialize()
        {
            AnalogTransmitter.Initialize();
        }
        /// <summary>
        /// Сохранить настройки
        /// </summary>
        public void SaveSettings()
        {
            Serializer.Serialize(AnalogTransmitter, TransmitterSettingsPath);
        }

        private static string TransmitterSettingsPath
        {
            get
            {
                // With data_dir set the base folder is data_dir/AnalogTransmitter, otherwise the
                // application folder; a ProfileId adds one more level. For example, data_dir "D"
                // and ProfileId "p" give D/AnalogTransmitter/p/Settings.ats.
                var path = CommandLine.data_dir == null ? PathHelper.GetAppFolder() : Path.Combine(CommandLine.data_dir, "AnalogTransmitter");
                var appDataPath = CommandLine.ProfileId == null ? path : Path.Combine(path, CommandLine.ProfileId);
                // The folder is created before the path is returned, so both Serialize and
                // Deserialize get a folder that exists.
                if (!Directory.Exists(appDataPath))
                {
                    Directory.CreateDirectory(appDataPath);
                }

                return Path.Combine(appDataPath, "Settings.ats");
            }
        }

        /// <summary>
        /// Изменение свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

     
    }
}
