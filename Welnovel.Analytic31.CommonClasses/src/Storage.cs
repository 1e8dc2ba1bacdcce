namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Lazily created singletons. The getters do not lock, so two threads reading first at the same
    /// moment could each create an instance.
    /// </summary>
    public static class Storage
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static UniversalStorage _universalStorage;

        /// <summary>
        /// Глобальное хранилище, причем сами элементы можно добавлять на лету
        /// </summary>
        public static UniversalStorage UniversalStorage => _universalStorage ?? (_universalStorage = new UniversalStorage());

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static UniversalStorage _projectStorage;

        /// <summary>
        /// Хранилище проекта, причем сами элементы можно добавлять на лету
        /// </summary>
        public static UniversalStorage ProjectStorage => _projectStorage ?? (_projectStorage = new UniversalStorage());

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static UniversalStorage _viewStorage;

        /// <summary>
        /// Хранилище состояний Отображения
        /// </summary>
        public static UniversalStorage ViewStorage => _viewStorage ?? (_viewStorage = new UniversalStorage());

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static ProjectSettings _projectSettings;

        /// <summary>
        /// Settings built over ProjectStorage, so they use a separate store from GlobalSettings.
        /// </summary>
        public static ProjectSettings ProjectSettings => _projectSettings ?? (_projectSettings = new ProjectSettings(ProjectStorage));

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static GlobalSettings _globalSettings;

        /// <summary>
        /// Settings of analytic components
        /// </summary>
        public static GlobalSettings GlobalSettings => _globalSettings ?? (_globalSettings = new GlobalSettings(UniversalStorage));

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static PDASettings _pdaSettings;

        /// <summary>
        /// Settings of PDA component
        /// </summary>
        public static PDASettings PDASettings => _pdaSettings ?? (_pdaSettings = new PDASettings(UniversalStorage));

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private static ProcessBySampleSettings _processBySampleSettings;

        /// <summary>
        /// Settings of process By Sample Window
        /// </summary>
        public static ProcessBySampleSettings ProcessBySampleSettings => _processBySampleSettings ?? (_processBySampleSettings = new ProcessBySampleSettings(UniversalStorage));

        /// <summary>
        /// Возвращает тип элемента на основании типа данных хранящихся в элементе
        /// </summary>
        public static ElementType GetElementType(IUniversalStorageElement universalStorageElement)
        {
            // CurrentValue is preferred, and DefaultValue is used only when it is null.
            var value = universalStorageElement.CurrentValue ?? universalStorageElement.DefaultValue;
            if (value == null)
                return ElementType.etUnknown;

            // Type matching is exact, so other numeric types such as long or float return
            // etUnknown.
            var type = value.GetType();
            if (type == typeof(bool))
                return ElementType.etBool;

            if (type == typeof(int))
                return ElementType.etInt;

            if (type == typeof(double))
                return ElementType.etDouble;

            return ElementType.etUnknown;
        }

        private static readonly System.Collections.Generic.Dictionary<string, Welnovel.Chromatogram.Model.Extras> ProcessExtras =
            new System.Collections.Generic.Dictionary<string, Welnovel.Chromatogram.Model.Extras>();

        /// <summary>
        /// Настройки процесса уровня level (BaseSettings через PluginHelper.GetExtras): Project и Current
        /// хранятся с проектом (ProjectStorage), User - с настройками пользователя (UniversalStorage); другие - null.
        /// </summary>
        public static Welnovel.Chromatogram.Model.Extras GetProcessExtras(string id, string level)
        {
            var storage = level == "User" ? UniversalStorage : level == "Project" || level == "Current" ? ProjectStorage : null;
            if (storage == null)
                return null;
            var key = "ProcessExtras." + level + "." + id;
            lock (ProcessExtras)
            {
                if (!ProcessExtras.ContainsKey(key))
                {
                    // A loaded file without this key gives the default, which becomes fresh settings.
                    var defaultValue = new Welnovel.Chromatogram.Model.Extras();
                    ProcessExtras[key] = new Welnovel.Chromatogram.Model.Extras();
                    storage.RegisterExtras(key, () => ProcessExtras[key], a =>
                    {
                        lock (ProcessExtras)
                            ProcessExtras[key] = a == null || a == defaultValue ? new Welnovel.Chromatogram.Model.Extras() : a;
                    }, defaultValue);
                }
                return ProcessExtras[key];
            }
        }

        /// <summary>
        /// Если на входе Project - то выдает ProjectStorage, во всех других случаях - UniversalStorage
        /// </summary>
        public static UniversalStorage GetStorage(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Project:
                    return ProjectStorage;

                // Every StorageType other than Project, including the view storage, resolves to
                // UniversalStorage and never to ViewStorage.
                default:
                    return UniversalStorage;
            }
        }
    }
}
