namespace Welnovel.ModBus.Slave.UI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.ModBus.Slave.UI.Properties.Resources", typeof(Resources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Добавить параметр.
        /// </summary>
        public static string AddParameter {
            get {
                return ResourceManager.GetString("AddParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Адрес.
        /// </summary>
        public static string AddressColumn {
            get {
                return ResourceManager.GetString("AddressColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Разрешить редактировать.
        /// </summary>
        public static string AllowEditing {
            get {
                return ResourceManager.GetString("AllowEditing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Длина.
        /// </summary>
        public static string ColumnLength {
            get {
                return ResourceManager.GetString("ColumnLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Параметр.
        /// </summary>
        public static string ColumnParam {
            get {
                return ResourceManager.GetString("ColumnParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Параметры.
        /// </summary>
        public static string ColumnSettings {
            get {
                return ResourceManager.GetString("ColumnSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Значение.
        /// </summary>
        public static string ColumnValue {
            get {
                return ResourceManager.GetString("ColumnValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Комментарий.
        /// </summary>
        public static string CommentHeader {
            get {
                return ResourceManager.GetString("CommentHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Сортировать по возрастанию.
        /// </summary>
        public static string ConformSort {
            get {
                return ResourceManager.GetString("ConformSort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Удалить параметр.
        /// </summary>
        public static string DeleteParameter {
            get {
                return ResourceManager.GetString("DeleteParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Экспорт карты.
        /// </summary>
        public static string ExportMap {
            get {
                return ResourceManager.GetString("ExportMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Загрузить настройки.
        /// </summary>
        public static string LoadSettings {
            get {
                return ResourceManager.GetString("LoadSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Сохранить настройки.
        /// </summary>
        public static string SaveSettings {
            get {
                return ResourceManager.GetString("SaveSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Slave ID: {0}
        ///
        ///Данные по устройству на {1}.
        ///	
        ///	.
        /// </summary>
        public static string SlaveControl_CommandExportMapTitle {
            get {
                return ResourceManager.GetString("SlaveControl_CommandExportMapTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Скопировано в буфер обмена.
        /// </summary>
        public static string SlaveControl_CopiedToClipboard {
            get {
                return ResourceManager.GetString("SlaveControl_CopiedToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, подобную Сортировать.
        /// </summary>
        public static string Sort {
            get {
                return ResourceManager.GetString("Sort", resourceCulture);
            }
        }
    }
}
