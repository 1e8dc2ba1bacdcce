namespace Welnovel.Analytic31.Search.SettingsEdit.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Search.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string SearchSettingsEditControl_Быстрый_поиск {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Быстрый_поиск", resourceCulture);
            }
        }

        public static string SearchSettingsEditControl_Дата_и_время {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Дата_и_время", resourceCulture);
            }
        }

        public static string SearchSettingsEditControl_Имя_пика {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Имя_пика", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Комментарий {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Комментарий", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Логика_поиска {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Логика_поиска", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Медленный_поиск {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Медленный_поиск", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Место_отбора {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Место_отбора", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Название_канала {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Название_канала", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Название_колонки {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Название_колонки", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Название_образца {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Название_образца", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Назначение {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Назначение", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Номер {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Номер", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Оператор {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Оператор", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Параметры_поиска {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Параметры_поиска", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Результат_поиска {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Результат_поиска", resourceCulture);
            }
        }

        public static string SearchSettingsEditControl_Тип_поиска {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Тип_поиска", resourceCulture);
            }
        }
        
        public static string SearchSettingsEditControl_Тип_хроматограмм {
            get {
                return ResourceManager.GetString("SearchSettingsEditControl_Тип_хроматограмм", resourceCulture);
            }
        }
    }
}
