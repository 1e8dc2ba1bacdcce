namespace Welnovel.Periphery.AS3D.Properties {
    /// <summary>
    ///   Базовый класс для строго типизированных ресурсов.
    /// </summary>
    // Этот класс создан автоматически с помощью такого средства, как ResGen
    // или Visual Studio.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.AS3D.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Двойной ввод пробы.
        /// </summary>
        public static string AS3DCommonParameters_DoubleInjection {
            get {
                return ResourceManager.GetString("AS3DCommonParameters_DoubleInjection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмывка между анализируемыми пробами.
        /// </summary>
        public static string AS3DCommonParameters_WashBetweenSamplingVials {
            get {
                return ResourceManager.GetString("AS3DCommonParameters_WashBetweenSamplingVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Некорректный номер испарителя - {0}..
        /// </summary>
        public static string AS3DDevice_Check_Некорректный_номер_испарителя__0_ {
            get {
                return ResourceManager.GetString("AS3DDevice_Check_Некорректный_номер_испарителя__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ввод пробы.
        /// </summary>
        public static string AS3DDevice_SetupState_ввод_пробы {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_ввод_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на готовность.
        /// </summary>
        public static string AS3DDevice_SetupState_готовность {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_готовность", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на двойной ввод пробы.
        /// </summary>
        public static string AS3DDevice_SetupState_двойной_ввод_пробы {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_двойной_ввод_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на набор пробы.
        /// </summary>
        public static string AS3DDevice_SetupState_набор_пробы {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_набор_пробы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный этап - {0}..
        /// </summary>
        public static string AS3DDevice_SetupState_Неизвестный_этап___0__ {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_Неизвестный_этап___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на нет метода.
        /// </summary>
        public static string AS3DDevice_SetupState_нет_метода {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_нет_метода", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на промывка пробой.
        /// </summary>
        public static string AS3DDevice_SetupState_промывка_пробой {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_промывка_пробой", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на промывка растровором.
        /// </summary>
        public static string AS3DDevice_SetupState_промывка_растровором {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_промывка_растровором", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на старт анализа.
        /// </summary>
        public static string AS3DDevice_SetupState_старт_анализа {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_старт_анализа", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на стоп дозатора.
        /// </summary>
        public static string AS3DDevice_SetupState_стоп_дозатора {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_стоп_дозатора", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на цикл выполнен.
        /// </summary>
        public static string AS3DDevice_SetupState_цикл_выполнен {
            get {
                return ResourceManager.GetString("AS3DDevice_SetupState_цикл_выполнен", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер испарителя.
        /// </summary>
        public static string AS3DInjection_EvaporatorNumber {
            get {
                return ResourceManager.GetString("AS3DInjection_EvaporatorNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер испарителя.
        /// </summary>
        public static string AS3DInjectionBig_EvaporatorNumber {
            get {
                return ResourceManager.GetString("AS3DInjectionBig_EvaporatorNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка.
        /// </summary>
        public static string AS3DInjectionDouble_Delay {
            get {
                return ResourceManager.GetString("AS3DInjectionDouble_Delay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер испарителя 2.
        /// </summary>
        public static string AS3DInjectionDouble_EvaporatorNumber2 {
            get {
                return ResourceManager.GetString("AS3DInjectionDouble_EvaporatorNumber2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дополнительные ячейки с р-рителем.
        /// </summary>
        public static string AS3DSolventWashing_AdditionalSolventVials {
            get {
                return ResourceManager.GetString("AS3DSolventWashing_AdditionalSolventVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выполнять таблицей совпадения.
        /// </summary>
        public static string AS3DSolventWashing_DisableForMatchedVials {
            get {
                return ResourceManager.GetString("AS3DSolventWashing_DisableForMatchedVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку значка плагина.
        /// </summary>
        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дожим 3Д.
        /// </summary>
        public static string Plugin_Name_Даж_3Д {
            get {
                return ResourceManager.GetString("Plugin_Name_Даж_3Д", resourceCulture);
            }
        }
    }
}
