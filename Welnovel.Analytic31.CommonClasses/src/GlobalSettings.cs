/*
 * Application-wide user settings exposed as change-notifying properties. The constructor hands the
 * instance to a UniversalStorage under the Prefixs.GlobalSettings key and registers PluginFields
 * separately. Most setters call OnPropertyChanged with a literal name on every assignment.
 * ChrxType and MethodOrder instead go through SetProperty with public name constants, and
 * ForceGraphRedraw and HardLock also notify through constants.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class GlobalSettings : BasePropertyChanged
    {
        /// <summary>
        /// The public name constants match the strings sent in change notifications, so listeners
        /// can compare property names without repeating literals.
        /// </summary>
        public const string ForceGraphRedrawStr = "ForceGraphRedraw";
        /// <summary>
        /// ForceGraphRedraw, ShowIntegrationWindow and UseNumHotKeys have no initializers and start
        /// false; ChrxType starts at its enum's zero value.
        /// </summary>
        private bool _forceGraphRedraw;
        private bool _showIntegrationWindow;
        public const string HardLockStr = "HardLock";
        private bool _useNumHotKeys;

        public const string ChrxTypeStr = "ChrxType";
        private SaveFormatType _chrxType;
        public const string MethodOrderStr = "MethodOrder";
        /// <summary>
        /// Created once per settings object with a fixed key and never replaced, so PluginFields
        /// always returns the instance the constructor registered.
        /// </summary>
        private readonly PluginPassportFields _pluginFields = new PluginPassportFields("global-key");

        /// <summary>
        /// Field initializers run before this body, so the defaults below are already in place when
        /// the object is registered with storage.
        /// </summary>
        public GlobalSettings(UniversalStorage storage)
        {
            storage.RegisterObject(this, Prefixs.GlobalSettings);
            storage.Register(_pluginFields, false);
        }

        /// <summary>
        /// By default the program closes on disconnect and on memory overflow, and hard lock, the
        /// cache, the project dialog and passport-on-start are all on. Methods are ordered by name.
        /// </summary>
        private bool _closeProgramOnDisconnected = true;
        private bool _closeProgramIfExceedsMemory = true;
        /// <summary>
        /// MemoryLimit starts at 500 and is stored exactly as assigned; no range is checked here.
        /// </summary>
        private double _memoryLimit = 500;
        private bool _hardLock = true;
        private bool _useCache = true;
        private bool _showSelectProjectDialog = true;
        private MethodOrder _methodOrder = MethodOrder.ByName;
        private bool _showPassportOnStartAnalyse = true;

        /// <summary>
        /// Добавления для ReadOnly позиций
        /// </summary>
        public PluginPassportFields PluginFields => _pluginFields;

        public bool ForceGraphRedraw
        {
            get { return _forceGraphRedraw; }
            set { _forceGraphRedraw = value; OnPropertyChanged(ForceGraphRedrawStr); }
        }

        /// <summary>
        /// Закрывать программу, если не найдена аппаратная защита
        /// </summary>
        public bool CloseProgramOnDisconnected
        {
            get { return _closeProgramOnDisconnected; }
            set
            {
                // Assigns and notifies on every set, even when the value is unchanged; the other
                // plain setters follow the same pattern.
                _closeProgramOnDisconnected = value;
                OnPropertyChanged("CloseProgramOnDisconnected");
            }
        }

        /// <summary>
        /// Закрывать программу, при переполнении оперативной памяти
        /// </summary>
        public bool CloseProgramIfExceedsMemory
        {
            get { return _closeProgramIfExceedsMemory; }
            set
            {
                _closeProgramIfExceedsMemory = value;
                OnPropertyChanged("CloseProgramIfExceedsMemory");
            }
        }

        /// <summary>
        /// Значение ограничение памяти
        /// </summary>
        public double MemoryLimit
        {
            get { return _memoryLimit; }
            set
            {
                _memoryLimit = value;
                OnPropertyChanged("MemoryLimit");
            }
        }

        /// <summary>
        /// Показывать окно интегрирования вместо основного окна?
        /// </summary>
        public bool ShowIntegrationWindow
        {
            get { return _showIntegrationWindow; }
            set
            {
                _showIntegrationWindow = value;
                OnPropertyChanged("ShowIntegrationWindow");
            }
        }

        /// <summary>
        /// Использовать "жесткую" защиту для автоматического сохранения файлов?
        /// </summary>
        public bool HardLock
        {
            get { return _hardLock; }
            set
            {
                // Notifies through HardLockStr, so listeners can match the constant rather than a
                // literal.
                _hardLock = value;
                OnPropertyChanged(HardLockStr);
            }
        }

        /// <summary>
        /// Использовать номера для горячих клавиш вместо стрелочек
        /// </summary>
        public bool UseNumHotKeys
        {
            get { return _useNumHotKeys; }
            set
            {
                _useNumHotKeys = value;
                OnPropertyChanged("UseNumHotKeys");
            }
        }

        /// <summary>
        /// Использовать кэш сервера
        /// </summary>
        public bool UseCache
        {
            get { return _useCache; }
            set
            {
                _useCache = value;
                OnPropertyChanged("UseCache");
            }
        }

        /// <summary>
        /// При старте программы запрашивать SDMS или Programs
        /// </summary>
        public bool ShowSelectProjectDialog
        {
            get { return _showSelectProjectDialog; }
            set
            {
                _showSelectProjectDialog = value;
                OnPropertyChanged("ShowSelectProjectDialog");
            }
        }

        public SaveFormatType ChrxType
        {
            get { return _chrxType; }
            // SetProperty receives the field by reference together with ChrxTypeStr, so the stored
            // value and the notified name are kept in one call.
            set { this.SetProperty(ref _chrxType, value, ChrxTypeStr); }
        }

        public MethodOrder MethodOrder
        {
            get { return _methodOrder; }
            // Same pattern as ChrxType, using MethodOrderStr as the notified name.
            set {  this.SetProperty(ref _methodOrder, value, MethodOrderStr); }
        }

        /// <summary>
        /// Начинать анализ хроматограммы с ручного открытия табл. паспорта
        /// </summary>
        public bool ShowPassportOnStartAnalyse
        {
            get { return _showPassportOnStartAnalyse; }
            set
            {
                _showPassportOnStartAnalyse = value;
                OnPropertyChanged("ShowPassportOnStartAnalyse");
            }
        }
    }
}
