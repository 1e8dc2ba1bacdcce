namespace Welnovel.Analytic31.MSDNoise.SettingsEdit.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью such as ResGen или Visual Studio.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.MSDNoise.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Время удерживания.
        /// </summary>
        public static string MSDNoiseParams_Время_удерживания {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Время_удерживания", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество точек на шумовом участке.
        /// </summary>
        public static string MSDNoiseParams_Количество_точек_на_шумовом_участке {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Количество_точек_на_шумовом_участке", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масса.
        /// </summary>
        public static string MSDNoiseParams_Масса {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Масса", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сглаживание.
        /// </summary>
        public static string MSDNoiseParams_Сглаживание {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Сглаживание", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип анализа.
        /// </summary>
        public static string MSDNoiseParams_Тип_анализа {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Тип_анализа", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ширина ионограммы, а.е.м..
        /// </summary>
        public static string MSDNoiseParams_Ширина_ионограммы__а_е_м {
            get {
                return ResourceManager.GetString("MSDNoiseParams_Ширина_ионограммы__а_е_м", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Серийный номер МСД.
        /// </summary>
        public static string MSDNoiseReport_MSDSerialNumber {
            get {
                return ResourceManager.GetString("MSDNoiseReport_MSDSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонка.
        /// </summary>
        public static string MSDNoiseReport_Колонка {
            get {
                return ResourceManager.GetString("MSDNoiseReport_Колонка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограф.
        /// </summary>
        public static string MSDNoiseReport_Хроматограф {
            get {
                return ResourceManager.GetString("MSDNoiseReport_Хроматограф", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 0,000 а.е.м.
        /// </summary>
        public static string MSDNoiseResult__0_000_а_е_м {
            get {
                return ResourceManager.GetString("MSDNoiseResult__0_000_а_е_м", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 0,000 мин.
        /// </summary>
        public static string MSDNoiseResult__0_000_мин {
            get {
                return ResourceManager.GetString("MSDNoiseResult__0_000_мин", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мин.
        /// </summary>
        public static string MSDNoiseResult__мин {
            get {
                return ResourceManager.GetString("MSDNoiseResult__мин", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0:0.000}.
        /// </summary>
        public static string MSDNoiseResult_DefFormat {
            get {
                return ResourceManager.GetString("MSDNoiseResult_DefFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Базовая линия:.
        /// </summary>
        public static string MSDNoiseResult_Базовая_линия_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Базовая_линия_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ширина пика на полувысоте:.
        /// </summary>
        public static string MSDNoiseResult_Время_удерживания_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Время_удерживания_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высота пика:.
        /// </summary>
        public static string MSDNoiseResult_Высота_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Высота_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон шума:.
        /// </summary>
        public static string MSDNoiseResult_Диапазон_шума_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Диапазон_шума_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масса:.
        /// </summary>
        public static string MSDNoiseResult_Масса_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Масса_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пик.
        /// </summary>
        public static string MSDNoiseResult_Пик {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Пик", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сигнал-шум:.
        /// </summary>
        public static string MSDNoiseResult_Сигнал_шум_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Сигнал_шум_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на СКО базовой линии:.
        /// </summary>
        public static string MSDNoiseResult_СКО_базовой_линии_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_СКО_базовой_линии_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среднее значение:.
        /// </summary>
        public static string MSDNoiseResult_Среднее_значение_ {
            get {
                return ResourceManager.GetString("MSDNoiseResult_Среднее_значение_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на точек.
        /// </summary>
        public static string MSDNoiseResult_точек {
            get {
                return ResourceManager.GetString("MSDNoiseResult_точек", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на МСД данные отсутсвуют.
        /// </summary>
        public static string MSDNoiseSettingsEdit_МСД_данные_отсутсвуют {
            get {
                return ResourceManager.GetString("MSDNoiseSettingsEdit_МСД_данные_отсутсвуют", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string MSDNoiseSettingsEdit_Параметры {
            get {
                return ResourceManager.GetString("MSDNoiseSettingsEdit_Параметры", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим ХЕР.
        /// </summary>
        public static string MSDNoiseSettingsEdit_Режим_ХЕР {
            get {
                return ResourceManager.GetString("MSDNoiseSettingsEdit_Режим_ХЕР", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы.
        /// </summary>
        public static string MSDNoiseSettingsEdit_Хроматограммы {
            get {
                return ResourceManager.GetString("MSDNoiseSettingsEdit_Хроматограммы", resourceCulture);
            }
        }
    }
}
