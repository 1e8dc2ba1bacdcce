namespace ASCommon.Properties {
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
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ASCommon.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старт не прошёл, уходим на второй круг.
        /// </summary>
        internal static string ASCommonPlugin_StartSequence_Старт_не_прошёл__уходим_на_второй_круг {
            get {
                return ResourceManager.GetString("ASCommonPlugin_StartSequence_Старт_не_прошёл__уходим_на_второй_круг", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробирка №.
        /// </summary>
        internal static string ASCommonPlugin_VialNum {
            get {
                return ResourceManager.GetString("ASCommonPlugin_VialNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 250 мкл.
        /// </summary>
        internal static string ASStatic_ASStatic__250_мкл {
            get {
                return ResourceManager.GetString("ASStatic_ASStatic__250_мкл", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хамилтон STARlet - RN 1690073.
        /// </summary>
        internal static string ASStatic_ASStatic_NameStr {
            get {
                return ResourceManager.GetString("ASStatic_ASStatic_NameStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Узел дозирования для промывки сверху.
        /// </summary>
        internal static string ASStatic_ASStatic_Узел_дозирования_для_промывки_сверху {
            get {
                return ResourceManager.GetString("ASStatic_ASStatic_Узел_дозирования_для_промывки_сверху", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Да.
        /// </summary>
        internal static string ASStatic_BoolToString_Да {
            get {
                return ResourceManager.GetString("ASStatic_BoolToString_Да", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        internal static string ASStatic_BoolToString_Нет {
            get {
                return ResourceManager.GetString("ASStatic_BoolToString_Нет", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метод.
        /// </summary>
        internal static string ASStatic_DefaultMethodName {
            get {
                return ResourceManager.GetString("ASStatic_DefaultMethodName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {Пусто}.
        /// </summary>
        internal static string ASStatic_EmptyArray {
            get {
                return ResourceManager.GetString("ASStatic_EmptyArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RN 1690071.
        /// </summary>
        internal static string ASStatic_Hamilton_1710_RN {
            get {
                return ResourceManager.GetString("ASStatic_Hamilton_1710_RN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на / RN 1690075.
        /// </summary>
        internal static string ASStatic_Hamilton_7000_5_ASRN {
            get {
                return ResourceManager.GetString("ASStatic_Hamilton_7000_5_ASRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на / RN 1690074.
        /// </summary>
        internal static string ASStatic_Hamilton_7001_ASRN {
            get {
                return ResourceManager.GetString("ASStatic_Hamilton_7001_ASRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на / RN 1690078.
        /// </summary>
        internal static string ASStatic_Hamilton_701 {
            get {
                return ResourceManager.GetString("ASStatic_Hamilton_701", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на / RN 1690077.
        /// </summary>
        internal static string ASStatic_Hamilton_75_ASN {
            get {
                return ResourceManager.GetString("ASStatic_Hamilton_75_ASN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый метод.
        /// </summary>
        internal static string ASStatic_NewMethodName {
            get {
                return ResourceManager.GetString("ASStatic_NewMethodName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {null}.
        /// </summary>
        internal static string ASStatic_NullArray {
            get {
                return ResourceManager.GetString("ASStatic_NullArray", resourceCulture);
            }
        }

        internal static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализ.
        /// </summary>
        internal static string ProcessingState_Analyse {
            get {
                return ResourceManager.GetString("ProcessingState_Analyse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Промывка.
        /// </summary>
        internal static string ProcessingState_Cleaning {
            get {
                return ResourceManager.GetString("ProcessingState_Cleaning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Готово.
        /// </summary>
        internal static string ProcessingState_Done {
            get {
                return ResourceManager.GetString("ProcessingState_Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка!!!.
        /// </summary>
        internal static string ProcessingState_ErrorTransfer {
            get {
                return ResourceManager.GetString("ProcessingState_ErrorTransfer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Инкубация.
        /// </summary>
        internal static string ProcessingState_Incubation {
            get {
                return ResourceManager.GetString("ProcessingState_Incubation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прервано.
        /// </summary>
        internal static string ProcessingState_InterruptAnalyse {
            get {
                return ResourceManager.GetString("ProcessingState_InterruptAnalyse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза.
        /// </summary>
        internal static string ProcessingState_Paused {
            get {
                return ResourceManager.GetString("ProcessingState_Paused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пробоподготовка.
        /// </summary>
        internal static string ProcessingState_Sampling {
            get {
                return ResourceManager.GetString("ProcessingState_Sampling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропущено.
        /// </summary>
        internal static string ProcessingState_Scipped {
            get {
                return ResourceManager.GetString("ProcessingState_Scipped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перенос.
        /// </summary>
        internal static string ProcessingState_Transfer {
            get {
                return ResourceManager.GetString("ProcessingState_Transfer", resourceCulture);
            }
        }
    }
}
