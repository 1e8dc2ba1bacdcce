namespace Welnovel.Periphery.Pal.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.Pal.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку с текстом скрипта Welnovel_Headspace_Injection.
        /// </summary>
        public static string Welnovel_Headspace_Injection {
            get {
                return ResourceManager.GetString("Welnovel_Headspace_Injection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с текстом скрипта Welnovel_Liquid_Injection.
        /// </summary>
        public static string Welnovel_Liquid_Injection {
            get {
                return ResourceManager.GetString("Welnovel_Liquid_Injection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с текстом скрипта Welnovel_SPME_Injection.
        /// </summary>
        public static string Welnovel_SPME_Injection {
            get {
                return ResourceManager.GetString("Welnovel_SPME_Injection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует.
        /// </summary>
        public static string InjectionPlungerSignalMode_None {
            get {
                return ResourceManager.GetString("InjectionPlungerSignalMode_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На спуск.
        /// </summary>
        public static string InjectionPlungerSignalMode_PlungerDown {
            get {
                return ResourceManager.GetString("InjectionPlungerSignalMode_PlungerDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На подъем.
        /// </summary>
        public static string InjectionPlungerSignalMode_PlungerUp {
            get {
                return ResourceManager.GetString("InjectionPlungerSignalMode_PlungerUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сигнализация перед выполнением инъекции.
        /// </summary>
        public static string InjectionPlungerSignalMode_PreInject {
            get {
                return ResourceManager.GetString("InjectionPlungerSignalMode_PreInject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет значок типа System.Drawing.Icon, похожий на (Значок).
        /// </summary>
        public static System.Drawing.Icon PAL_icon {
            get {
                object obj = ResourceManager.GetObject("PAL_icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура термостата (до воздействия образца).
        /// </summary>
        public static string PalRtcLiquidConfigEdit_Температура_термостата {
            get {
                return ResourceManager.GetString("PalRtcLiquidConfigEdit_Температура_термостата", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура шприца в подготовке (до воздействия образца).
        /// </summary>
        public static string PalRtcLiquidConfigEdit_Температура_шприца {
            get {
                return ResourceManager.GetString("PalRtcLiquidConfigEdit_Температура_шприца", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку Plugin_icon.
        /// </summary>
        public static string Plugin_icon {
            get {
                return ResourceManager.GetString("Plugin_icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После избавления от воздушных пузырей.
        /// </summary>
        public static string PrepAheadOptions_AfterBubbleElimination {
            get {
                return ResourceManager.GetString("PrepAheadOptions_AfterBubbleElimination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После поднятия шприца с образцом в стартовое положение.
        /// </summary>
        public static string PrepAheadOptions_AfterSampleAspirateInHome {
            get {
                return ResourceManager.GetString("PrepAheadOptions_AfterSampleAspirateInHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После промывки от остатков образца.
        /// </summary>
        public static string PrepAheadOptions_AfterSampleRinse {
            get {
                return ResourceManager.GetString("PrepAheadOptions_AfterSampleRinse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключено.
        /// </summary>
        public static string PrepAheadOptions_Disabled {
            get {
                return ResourceManager.GetString("PrepAheadOptions_Disabled", resourceCulture);
            }
        }
    }
}
