namespace Welnovel.Analytic31.RAC.Process.UI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените структуру .ResX-файла и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.RAC.Process.UI.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Время выхода.
        /// </summary>
        public static string ProcessEdit_Время_выхода {
            get {
                return ResourceManager.GetString("ProcessEdit_Время_выхода", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критерий.
        /// </summary>
        public static string ProcessEdit_Критерий {
            get {
                return ResourceManager.GetString("ProcessEdit_Критерий", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Набор данных.
        /// </summary>
        public static string ProcessEdit_Набор_данных {
            get {
                return ResourceManager.GetString("ProcessEdit_Набор_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        public static string ProcessEdit_Настройки {
            get {
                return ResourceManager.GetString("ProcessEdit_Настройки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание 
        ///
        ///.
        /// </summary>
        public static string ProcessEdit_Описание {
            get {
                return ResourceManager.GetString("ProcessEdit_Описание", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверить.
        /// </summary>
        public static string ProcessEdit_Проверить {
            get {
                return ResourceManager.GetString("ProcessEdit_Проверить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактор.
        /// </summary>
        public static string ProcessEdit_Редактор {
            get {
                return ResourceManager.GetString("ProcessEdit_Редактор", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ручное задание спектра.
        /// </summary>
        public static string ProcessEdit_Ручное_задание_спектра {
            get {
                return ResourceManager.GetString("ProcessEdit_Ручное_задание_спектра", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый набор условий.
        /// </summary>
        public static string RacEditor_AddExecuted_Набор_условий {
            get {
                return ResourceManager.GetString("RacEditor_AddExecuted_Набор_условий", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        public static string RacEditor_CreateCommands_Добавить_набор_данных {
            get {
                return ResourceManager.GetString("RacEditor_CreateCommands_Добавить_набор_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновить.
        /// </summary>
        public static string RacEditor_CreateCommands_Обновить {
            get {
                return ResourceManager.GetString("RacEditor_CreateCommands_Обновить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показать в папке.
        /// </summary>
        public static string RacEditor_CreateCommands_Показать_папку {
            get {
                return ResourceManager.GetString("RacEditor_CreateCommands_Показать_папку", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string RacEditor_CreateCommands_Удалить_набор_данных {
            get {
                return ResourceManager.GetString("RacEditor_CreateCommands_Удалить_набор_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало.
        /// </summary>
        public static string RacEditor_Название_метода {
            get {
                return ResourceManager.GetString("RacEditor_Название_метода", resourceCulture);
            }
        }
    }
}
