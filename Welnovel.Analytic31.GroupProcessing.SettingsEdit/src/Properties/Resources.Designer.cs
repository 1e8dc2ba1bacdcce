namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан системой StronglyTypedResourceBuilder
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на В проекте будет создан метод с заданным именем..
        /// </summary>
        public static string CreateMethodSettings_BuildText___В_проекте_будет_создан_метод_с_заданным_именем {
            get {
                return ResourceManager.GetString("CreateMethodSettings_BuildText___В_проекте_будет_создан_метод_с_заданным_именем", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАЕНИЕ назначение всех хроматограмм поменяется на &quot;Градуировка&quot;.
        /// </summary>
        public static string CreateMethodSettings_BuildText___ВНИМАЕНИЕ_назначение_всех_хроматограмм_поменяется_на__Градуировка_ {
            get {
                return ResourceManager.GetString("CreateMethodSettings_BuildText___ВНИМАЕНИЕ_назначение_всех_хроматограмм_поменяется_на__Градуировка_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя метода.
        /// </summary>
        public static string CreateMethodSettings_BuildText___Имя_метода {
            get {
                return ResourceManager.GetString("CreateMethodSettings_BuildText___Имя_метода", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очередь процессов, а также паспорт возьмутся из хроматограммы образца..
        /// </summary>
        public static string CreateMethodSettings_BuildText___Очередь_процессов_а_также_паспорт_возьмутся_из_хроматограммы_образца {
            get {
                return ResourceManager.GetString("CreateMethodSettings_BuildText___Очередь_процессов_а_также_паспорт_возьмутся_из_хроматогр" +
                        "аммы_образца", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список компонентов будет собран со всех хроматограмм.
        /// </summary>
        public static string CreateMethodSettings_BuildText___Список_компонентов_будет_собран_со_всех_хроматограмм {
            get {
                return ResourceManager.GetString("CreateMethodSettings_BuildText___Список_компонентов_будет_собран_со_всех_хроматограмм", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя файла.
        /// </summary>
        public static string ExportSettings_Имя_файла {
            get {
                return ResourceManager.GetString("ExportSettings_Имя_файла", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип экспорта.
        /// </summary>
        public static string ExportSettings_Тип_экспорта {
            get {
                return ResourceManager.GetString("ExportSettings_Тип_экспорта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string GroupProcessingSettingsTypeConverter_Convert_Параметры {
            get {
                return ResourceManager.GetString("GroupProcessingSettingsTypeConverter_Convert_Параметры", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать проект, открытый сейчас в аналитике.
        /// </summary>
        public static string GroupProcessSettingsEdit_CreateCommands_Выбрать_проект__открытый_сейчас_в_аналитике {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_CreateCommands_Выбрать_проект__открытый_сейчас_в_аналитике", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделить текущую хроматограмму.
        /// </summary>
        public static string GroupProcessSettingsEdit_CreateCommands_Выделить_текущую_хроматограмму {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_CreateCommands_Выделить_текущую_хроматограмму", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Градуировочные хроматограммы.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Градуировочные_хроматограммы {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Градуировочные_хроматограммы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Градуировочный образец.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Градуировочный_образец {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Градуировочный_образец", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменяемые хроматограммы.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Изменяемые_хроматограммы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Источник {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Источник", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Образец.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Образец {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Образец", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы для обработки.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_обработки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы для экспорта.
        /// </summary>
        public static string GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_экспорта {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_GetChromText_Хроматограммы_для_экспорта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущая хроматограмма.
        /// </summary>
        public static string GroupProcessSettingsEdit_Текущая_хроматограмма {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Текущая_хроматограмма", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий проект.
        /// </summary>
        public static string GroupProcessSettingsEdit_Текущий_проект {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Текущий_проект", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип обработки.
        /// </summary>
        public static string GroupProcessSettingsEdit_Тип_обработки {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Тип_обработки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровень.
        /// </summary>
        public static string GroupProcessSettingsEdit_Уровень {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Уровень", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровни.
        /// </summary>
        public static string GroupProcessSettingsEdit_Уровни {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Уровни", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограмма.
        /// </summary>
        public static string GroupProcessSettingsEdit_Хроматограмма {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Хроматограмма", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы.
        /// </summary>
        public static string GroupProcessSettingsEdit_Хроматограммы {
            get {
                return ResourceManager.GetString("GroupProcessSettingsEdit_Хроматограммы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить....
        /// </summary>
        public static string ImportSettings_CreateCommands_Добавить {
            get {
                return ResourceManager.GetString("ImportSettings_CreateCommands_Добавить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string ImportSettings_CreateCommands_Удалить {
            get {
                return ResourceManager.GetString("ImportSettings_CreateCommands_Удалить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить всё.
        /// </summary>
        public static string ImportSettings_CreateCommands_Удалить_всё {
            get {
                return ResourceManager.GetString("ImportSettings_CreateCommands_Удалить_всё", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все поддерживаемые форматы.
        /// </summary>
        public static string ImportSettings_MakeFilter_Все_поддерживаемые_форматы {
            get {
                return ResourceManager.GetString("ImportSettings_MakeFilter_Все_поддерживаемые_форматы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Градуировочный уровень.
        /// </summary>
        public static string PassportCopySettings_Градуировочный_уровень {
            get {
                return ResourceManager.GetString("PassportCopySettings_Градуировочный_уровень", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название пробы.
        /// </summary>
        public static string PassportCopySettings_Название_пробы {
            get {
                return ResourceManager.GetString("PassportCopySettings_Название_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Назначение.
        /// </summary>
        public static string PassportCopySettings_Назначение {
            get {
                return ResourceManager.GetString("PassportCopySettings_Назначение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объём пробы.
        /// </summary>
        public static string PassportCopySettings_Объём_пробы {
            get {
                return ResourceManager.GetString("PassportCopySettings_Объём_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оператор.
        /// </summary>
        public static string PassportCopySettings_Оператор {
            get {
                return ResourceManager.GetString("PassportCopySettings_Оператор", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчёт.
        /// </summary>
        public static string TabHeader_Convert_Отчёт {
            get {
                return ResourceManager.GetString("TabHeader_Convert_Отчёт", resourceCulture);
            }
        }
    }
}
