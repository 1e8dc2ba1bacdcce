namespace Welnovel.Periphery.AS3DU2ThermoAux.Properties {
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Глубина опускания иглы в испаритель.
        /// </summary>
        public static string CommonParameters_EvaporatorDepth {
            get {
                return ResourceManager.GetString("CommonParameters_EvaporatorDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип отбора.
        /// </summary>
        public static string CommonParameters_SamplingType {
            get {
                return ResourceManager.GetString("CommonParameters_SamplingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип промывки.
        /// </summary>
        public static string CommonParameters_TypeWashing {
            get {
                return ResourceManager.GetString("CommonParameters_TypeWashing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина опускания иглы в виале.
        /// </summary>
        public static string CommonParameters_VialDepth {
            get {
                return ResourceManager.GetString("CommonParameters_VialDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно продолжение этапа компилирования данных виала, проверьте правильность установки параметров.
        /// </summary>
        public static string ErrorVial_CompilingError {
            get {
                return ResourceManager.GetString("ErrorVial_CompilingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Термообработка иглы.
        /// </summary>
        public static string NeedleThermostating {
            get {
                return ResourceManager.GetString("NeedleThermostating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AS3DUThermo.PNG.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробоотборник жидкостный/парофазный.
        /// </summary>
        public static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет свободной позиции для выполнения иглы.
        /// </summary>
        public static string PrepareVial_NoAvailableNeedleThermoPosition {
            get {
                return ResourceManager.GetString("PrepareVial_NoAvailableNeedleThermoPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет свободной позиции для выполнения виала.
        /// </summary>
        public static string PrepareVial_NoAvailableThermoPosition {
            get {
                return ResourceManager.GetString("PrepareVial_NoAvailableThermoPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сэндвич&quot;.
        /// </summary>
        public static string SamplingType_Sandwich {
            get {
                return ResourceManager.GetString("SamplingType_Sandwich", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Одиночный вкол в испаритель.
        /// </summary>
        public static string SamplingType_Simple {
            get {
                return ResourceManager.GetString("SamplingType_Simple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Термообработка иглы.
        /// </summary>
        public static string Stage_NeedleThermostating {
            get {
                return ResourceManager.GetString("Stage_NeedleThermostating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отбор пробы.
        /// </summary>
        public static string Stage_Sampling {
            get {
                return ResourceManager.GetString("Stage_Sampling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подготовка шприца 10 мкл.
        /// </summary>
        public static string Syringes_Init__10_мкл__шприц {
            get {
                return ResourceManager.GetString("Syringes_Init__10_мкл__шприц", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывка из виалы.
        /// </summary>
        public static string TypeWashing_FromVials {
            get {
                return ResourceManager.GetString("TypeWashing_FromVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не использовать промывку.
        /// </summary>
        public static string TypeWashing_None {
            get {
                return ResourceManager.GetString("TypeWashing_None", resourceCulture);
            }
        }
    }
}
