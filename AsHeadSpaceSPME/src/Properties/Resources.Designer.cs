namespace AsHeadSpaceSPME.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AsHeadSpaceSPME.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Очистка волокна.
        /// </summary>
        public static string Clean_Clean_Очистка_волокна {
            get {
                return ResourceManager.GetString("Clean_Clean_Очистка_волокна", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка.
        /// </summary>
        public static string CleanTemp {
            get {
                return ResourceManager.GetString("CleanTemp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Десорбция.
        /// </summary>
        public static string Desorbtion_Desorbtion_Глубина_погружения_в_испаритель__мм {
            get {
                return ResourceManager.GetString("Desorbtion_Desorbtion_Глубина_погружения_в_испаритель__мм", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Погружение иглы в испаритель (мм).
        /// </summary>
        public static string Desorbtion_Desorbtion_Десорбция {
            get {
                return ResourceManager.GetString("Desorbtion_Desorbtion_Десорбция", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Погружение иглы в виалу (мм).
        /// </summary>
        public static string Extraction_Extraction_Глубина_погружения_в_виалу__мм {
            get {
                return ResourceManager.GetString("Extraction_Extraction_Глубина_погружения_в_виалу__мм", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экстракция.
        /// </summary>
        public static string Extraction_Extraction_Экстракция {
            get {
                return ResourceManager.GetString("Extraction_Extraction_Экстракция", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим.
        /// </summary>
        public static string Mode__title_Режим {
            get {
                return ResourceManager.GetString("Mode__title_Режим", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Активный режим.
        /// </summary>
        public static string Mode_Имя {
            get {
                return ResourceManager.GetString("Mode_Имя", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Активный режим.
        /// </summary>
        public static string Mode_Текущий_режим {
            get {
                return ResourceManager.GetString("Mode_Текущий_режим", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализы.
        /// </summary>
        public static string Sequence_Title_Анализы {
            get {
                return ResourceManager.GetString("Sequence_Title_Анализы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер.
        /// </summary>
        public static string Sequence_Номер {
            get {
                return ResourceManager.GetString("Sequence_Номер", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер испарителя.
        /// </summary>
        public static string Sequence_Номер_испарителя {
            get {
                return ResourceManager.GetString("Sequence_Номер_испарителя", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим.
        /// </summary>
        public static string Sequence_Режим {
            get {
                return ResourceManager.GetString("Sequence_Режим", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шейкер.
        /// </summary>
        public static string Shaker {
            get {
                return ResourceManager.GetString("Shaker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время остановки шейкера (с).
        /// </summary>
        public static string Shaker_Shaker_Время_простоя_шейкера__с {
            get {
                return ResourceManager.GetString("Shaker_Shaker_Время_простоя_шейкера__с", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время работы шейкера (с).
        /// </summary>
        public static string Shaker_Shaker_Время_работы_шейкера__с {
            get {
                return ResourceManager.GetString("Shaker_Shaker_Время_работы_шейкера__с", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Частота (об/мин).
        /// </summary>
        public static string Shaker_Shaker_Частота__об_мин {
            get {
                return ResourceManager.GetString("Shaker_Shaker_Частота__об_мин", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шейкер.
        /// </summary>
        public static string Shaker_Shaker_Шейкер {
            get {
                return ResourceManager.GetString("Shaker_Shaker_Шейкер", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить анализ.
        /// </summary>
        public static string SPMECommands_SPMECommands_Добавить_анализ {
            get {
                return ResourceManager.GetString("SPMECommands_SPMECommands_Добавить_анализ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить анализ.
        /// </summary>
        public static string SPMECommands_SPMECommands_Удалить_анализ {
            get {
                return ResourceManager.GetString("SPMECommands_SPMECommands_Удалить_анализ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя режима: \&quot;{0}\&quot;.
        /// </summary>
        public static string SPMEMethod_ToString__Имя_режима___0_ {
            get {
                return ResourceManager.GetString("SPMEMethod_ToString__Имя_режима___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Виала {0}.
        /// </summary>
        public static string SPMEPlugin_GetText__Виала___0_ {
            get {
                return ResourceManager.GetString("SPMEPlugin_GetText__Виала___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на АС-Хеадспейс-СПМЭ.
        /// </summary>
        public static string SPMEPlugin_Name {
            get {
                return ResourceManager.GetString("SPMEPlugin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время.
        /// </summary>
        public static string Thermostat_Thermostat_Время__мин {
            get {
                return ResourceManager.GetString("Thermostat_Thermostat_Время__мин", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура (°С).
        /// </summary>
        public static string Thermostat_Thermostat_Температура {
            get {
                return ResourceManager.GetString("Thermostat_Thermostat_Температура", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Термостат для виал.
        /// </summary>
        public static string Thermostat_Thermostat_Термостат_виал {
            get {
                return ResourceManager.GetString("Thermostat_Thermostat_Термостат_виал", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Темп. термостата.
        /// </summary>
        public static string ThermoTemp {
            get {
                return ResourceManager.GetString("ThermoTemp", resourceCulture);
            }
        }
    }
}
