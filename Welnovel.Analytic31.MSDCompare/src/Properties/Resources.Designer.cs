namespace Welnovel.Analytic31.MSDCompare.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.MSDCompare.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Welnovel_Analytic31_MSDCompare {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_MSDCompare", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ExtensionIcon.
        /// </summary>
        public static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Group1ResourceKey.
        /// </summary>
        public static string Group1ResourceKey {
            get {
                return ResourceManager.GetString("Group1ResourceKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Group2ResourceKey.
        /// </summary>
        public static string Group2ResourceKey {
            get {
                return ResourceManager.GetString("Group2ResourceKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Calc.
        /// </summary>
        public static string MSDCompareChromatogramType_Calc {
            get {
                return ResourceManager.GetString("MSDCompareChromatogramType_Calc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка &quot;{0}&quot;.
        /// </summary>
        public static string MSDCompareExtension_Calculate_Обработка___0_ {
            get {
                return ResourceManager.GetString("MSDCompareExtension_Calculate_Обработка___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет данных.
        /// </summary>
        public static string MSDCompareExtension_Finish_Нет_данных {
            get {
                return ResourceManager.GetString("MSDCompareExtension_Finish_Нет_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на МСД.
        /// </summary>
        public static string MSDCompareExtension_Group_МСД {
            get {
                return ResourceManager.GetString("MSDCompareExtension_Group_МСД", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на МСД: Сравнение.
        /// </summary>
        public static string MSDCompareExtension_Name_МСД__Сравнение {
            get {
                return ResourceManager.GetString("MSDCompareExtension_Name_МСД__Сравнение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пример вывода bool.
        /// </summary>
        public static string MSDCompareSettings_SampleBool {
            get {
                return ResourceManager.GetString("MSDCompareSettings_SampleBool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пример вывода числа с плавающей точкой.
        /// </summary>
        public static string MSDCompareSettings_SampleDouble {
            get {
                return ResourceManager.GetString("MSDCompareSettings_SampleDouble", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пример вывода перечисления.
        /// </summary>
        public static string MSDCompareSettings_SampleEnum {
            get {
                return ResourceManager.GetString("MSDCompareSettings_SampleEnum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пример вывода целого числа.
        /// </summary>
        public static string MSDCompareSettings_SampleInt {
            get {
                return ResourceManager.GetString("MSDCompareSettings_SampleInt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пример вывода строки.
        /// </summary>
        public static string MSDCompareSettings_SampleString {
            get {
                return ResourceManager.GetString("MSDCompareSettings_SampleString", resourceCulture);
            }
        }
    }
}
