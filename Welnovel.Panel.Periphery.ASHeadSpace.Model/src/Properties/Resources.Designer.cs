namespace Welnovel.Panel.Periphery.ASHeadSpace.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Periphery.ASHeadSpace.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string BlowdownAfter_Duration {
            get {
                return ResourceManager.GetString("BlowdownAfter_Duration", resourceCulture);
            }
        }
        
        public static string BlowdownAfter_Name {
            get {
                return ResourceManager.GetString("BlowdownAfter_Name", resourceCulture);
            }
        }
        
        public static string BlowdownBefore_Duration {
            get {
                return ResourceManager.GetString("BlowdownBefore_Duration", resourceCulture);
            }
        }
        
        public static string BlowdownBefore_Name {
            get {
                return ResourceManager.GetString("BlowdownBefore_Name", resourceCulture);
            }
        }
        
        public static string BlowdownBefore_Volume {
            get {
                return ResourceManager.GetString("BlowdownBefore_Volume", resourceCulture);
            }
        }
        
        public static string CommonParam_CommonParam_Использовать_позицию_термостата___0_ {
            get {
                return ResourceManager.GetString("CommonParam_CommonParam_Использовать_позицию_термостата___0_", resourceCulture);
            }
        }
        
        public static string CommonParam_CommonParam_Общие_параметры {
            get {
                return ResourceManager.GetString("CommonParam_CommonParam_Общие_параметры", resourceCulture);
            }
        }
        
        public static string CommonParam_CommonParam_Отложенная_подготовка_для_1_го_анализа {
            get {
                return ResourceManager.GetString("CommonParam_CommonParam_Отложенная_подготовка_для_1_го_анализа", resourceCulture);
            }
        }
        
        public static string Injection_EvaporatorDepth {
            get {
                return ResourceManager.GetString("Injection_EvaporatorDepth", resourceCulture);
            }
        }
        
        public static string Injection_Name {
            get {
                return ResourceManager.GetString("Injection_Name", resourceCulture);
            }
        }
        
        public static string Injection_Speed {
            get {
                return ResourceManager.GetString("Injection_Speed", resourceCulture);
            }
        }
        
        public static string Injection_WarmTimeAfter {
            get {
                return ResourceManager.GetString("Injection_WarmTimeAfter", resourceCulture);
            }
        }
        
        public static string Injection_WarmTimeBefore {
            get {
                return ResourceManager.GetString("Injection_WarmTimeBefore", resourceCulture);
            }
        }
        
        public static string RangeLine_Empty {
            get {
                return ResourceManager.GetString("RangeLine_Empty", resourceCulture);
            }
        }
        
        public static string Sampling_Name {
            get {
                return ResourceManager.GetString("Sampling_Name", resourceCulture);
            }
        }
        
        public static string Sampling_PistonLatency {
            get {
                return ResourceManager.GetString("Sampling_PistonLatency", resourceCulture);
            }
        }
        
        public static string Sampling_Speed {
            get {
                return ResourceManager.GetString("Sampling_Speed", resourceCulture);
            }
        }
        
        public static string Sampling_SyringeCount {
            get {
                return ResourceManager.GetString("Sampling_SyringeCount", resourceCulture);
            }
        }
        
        public static string Sampling_VialDepth {
            get {
                return ResourceManager.GetString("Sampling_VialDepth", resourceCulture);
            }
        }
        
        public static string Sampling_Volume {
            get {
                return ResourceManager.GetString("Sampling_Volume", resourceCulture);
            }
        }
        
        public static string Shaker_Frequency {
            get {
                return ResourceManager.GetString("Shaker_Frequency", resourceCulture);
            }
        }
        
        public static string Shaker_Name {
            get {
                return ResourceManager.GetString("Shaker_Name", resourceCulture);
            }
        }
        
        public static string Shaker_TimeOff {
            get {
                return ResourceManager.GetString("Shaker_TimeOff", resourceCulture);
            }
        }
        
        public static string Shaker_TimeOn {
            get {
                return ResourceManager.GetString("Shaker_TimeOn", resourceCulture);
            }
        }
        
        public static string SyringeParam_Name {
            get {
                return ResourceManager.GetString("SyringeParam_Name", resourceCulture);
            }
        }
        
        public static string SyringeParam_Volume {
            get {
                return ResourceManager.GetString("SyringeParam_Volume", resourceCulture);
            }
        }
        
        public static string Temperatures_Name {
            get {
                return ResourceManager.GetString("Temperatures_Name", resourceCulture);
            }
        }
        
        public static string Temperatures_NeedleTemp {
            get {
                return ResourceManager.GetString("Temperatures_NeedleTemp", resourceCulture);
            }
        }
        
        public static string Temperatures_SyringeTemp {
            get {
                return ResourceManager.GetString("Temperatures_SyringeTemp", resourceCulture);
            }
        }
        
        public static string Temperatures_ThermostatTemp {
            get {
                return ResourceManager.GetString("Temperatures_ThermostatTemp", resourceCulture);
            }
        }
    }
}
