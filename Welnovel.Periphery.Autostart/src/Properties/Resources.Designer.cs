namespace Welnovel.Periphery.Autostart.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и тому подобного.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.Autostart.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск анализа.
        /// </summary>
        internal static string AnalysisStart {
            get {
                return ResourceManager.GetString("AnalysisStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите пробу.
        /// </summary>
        internal static string Device_Execute_Введите_пробу {
            get {
                return ResourceManager.GetString("Device_Execute_Введите_пробу", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Старт.
        /// </summary>
        internal static string Device_Execute_Старт {
            get {
                return ResourceManager.GetString("Device_Execute_Старт", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;SolidColorBrush xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" Color="Transparent" /&gt;.
        /// </summary>
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Автостарт.
        /// </summary>
        internal static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание старта.
        /// </summary>
        internal static string StartWaiting {
            get {
                return ResourceManager.GetString("StartWaiting", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Автостарт.
        /// </summary>
        internal static string VialInfo_Autostart {
            get {
                return ResourceManager.GetString("VialInfo_Autostart", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание старта.
        /// </summary>
        internal static string VialInfo_StartWaiting {
            get {
                return ResourceManager.GetString("VialInfo_StartWaiting", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Автостарт.
        /// </summary>
        internal static string WorkMode_Autostart {
            get {
                return ResourceManager.GetString("WorkMode_Autostart", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание старта.
        /// </summary>
        internal static string WorkMode_StartWaiting {
            get {
                return ResourceManager.GetString("WorkMode_StartWaiting", resourceCulture);
            }
        }
    }
}
