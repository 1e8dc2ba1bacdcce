namespace Welnovel.Panel.ModBus.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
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
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.ModBus.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        ///   Looks up a localized string similar to Команда приложения.
        /// </summary>
        public static string ApplicationCommandParam_Name {
            get {
                return ResourceManager.GetString("ApplicationCommandParam_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Панель.
        /// </summary>
        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Команда прибора.
        /// </summary>
        public static string ChromatographCommandParam_Name {
            get {
                return ResourceManager.GetString("ChromatographCommandParam_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Общий сигнал тревоги.
        /// </summary>
        public static string GeneralAlarmSignal {
            get {
                return ResourceManager.GetString("GeneralAlarmSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Статус соединения с прибором.
        /// </summary>
        public static string ModBusInstrumentConnectionStatusParam_Name {
            get {
                return ResourceManager.GetString("ModBusInstrumentConnectionStatusParam_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Метод.
        /// </summary>
        public static string ModBusMethodParam_Name {
            get {
                return ResourceManager.GetString("ModBusMethodParam_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Параметр из локальной сети.
        /// </summary>
        public static string ModBusPanelParam_Name {
            get {
                return ResourceManager.GetString("ModBusPanelParam_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Заданный.
        /// </summary>
        public static string PanelParamType_Assigned {
            get {
                return ResourceManager.GetString("PanelParamType_Assigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Задание.
        /// </summary>
        public static string PanelParamType_Controlled {
            get {
                return ResourceManager.GetString("PanelParamType_Controlled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Измеренный.
        /// </summary>
        public static string PanelParamType_Measured {
            get {
                return ResourceManager.GetString("PanelParamType_Measured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Наличие ошибки.
        /// </summary>
        public static string PanelParamType_Wrong {
            get {
                return ResourceManager.GetString("PanelParamType_Wrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Повторить текущую задачу.
        /// </summary>
        public static string RepeatCurrentTask {
            get {
                return ResourceManager.GetString("RepeatCurrentTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Информация о пробе.
        /// </summary>
        public static string SampleInfo {
            get {
                return ResourceManager.GetString("SampleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Название пробы.
        /// </summary>
        public static string SampleInfoParamType_SampleName {
            get {
                return ResourceManager.GetString("SampleInfoParamType_SampleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Дата отбора пробы.
        /// </summary>
        public static string SampleInfoParamType_SamplingDate {
            get {
                return ResourceManager.GetString("SampleInfoParamType_SamplingDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Место отбора пробы.
        /// </summary>
        public static string SampleInfoParamType_SamplingPlace {
            get {
                return ResourceManager.GetString("SampleInfoParamType_SamplingPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Старт.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Старт 1.
        /// </summary>
        public static string Start1 {
            get {
                return ResourceManager.GetString("Start1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Старт 2.
        /// </summary>
        public static string Start2 {
            get {
                return ResourceManager.GetString("Start2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Старт 3.
        /// </summary>
        public static string Start3 {
            get {
                return ResourceManager.GetString("Start3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значения типа.
        /// </summary>
        public static string ValuesOfType {
            get {
                return ResourceManager.GetString("ValuesOfType", resourceCulture);
            }
        }
    }
}
