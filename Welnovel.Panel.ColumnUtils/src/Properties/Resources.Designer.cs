namespace Welnovel.Panel.ColumnUtils.Properties {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан стредством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.ColumnUtils.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Капиллярная.
        /// </summary>
        internal static string CfgColumnType_Capillary {
            get {
                return ResourceManager.GetString("CfgColumnType_Capillary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Насадочная.
        /// </summary>
        internal static string CfgColumnType_Packed {
            get {
                return ResourceManager.GetString("CfgColumnType_Packed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонка.
        /// </summary>
        internal static string Column {
            get {
                return ResourceManager.GetString("Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация хроматографических колонок загружена.
        /// </summary>
        internal static string ColumnConfigurationLoaded {
            get {
                return ResourceManager.GetString("ColumnConfigurationLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры хроматографических колонок будут изменены.
        /// </summary>
        internal static string ColumnConfigurationWillBeChanged {
            get {
                return ResourceManager.GetString("ColumnConfigurationWillBeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация хроматографических колонок сохранена.
        /// </summary>
        internal static string ColumnConfiguratorSaved {
            get {
                return ResourceManager.GetString("ColumnConfiguratorSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диаметр.
        /// </summary>
        internal static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при загрузке настроек хроматографических колонок.
        /// </summary>
        internal static string ErrorLoadingColunmsConfiguration {
            get {
                return ResourceManager.GetString("ErrorLoadingColunmsConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина.
        /// </summary>
        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствуют параметры хроматографии: .
        /// </summary>
        internal static string MissingChromatographParams {
            get {
                return ResourceManager.GetString("MissingChromatographParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наименование.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сменные носители информации не обнаружены.
        /// </summary>
        internal static string NoUsbDrives {
            get {
                return ResourceManager.GetString("NoUsbDrives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сменные носители с настройками хроматографических колонок не обнаружены.
        /// </summary>
        internal static string NoUsbDrivesWithColumnConfiguration {
            get {
                return ResourceManager.GetString("NoUsbDrivesWithColumnConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите сменные накопители, на которые необходимо сохранить ранее загруженную конфигурацию:.
        /// </summary>
        internal static string SelectUsb {
            get {
                return ResourceManager.GetString("SelectUsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальная температура термостата.
        /// </summary>
        internal static string ThermostatMaxTemp {
            get {
                return ResourceManager.GetString("ThermostatMaxTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите, пожалуйста, хотя бы один.
        /// </summary>
        internal static string UsbNotSelected {
            get {
                return ResourceManager.GetString("UsbNotSelected", resourceCulture);
            }
        }
    }
}
