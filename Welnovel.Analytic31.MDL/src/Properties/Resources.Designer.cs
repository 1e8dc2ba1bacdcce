namespace Welnovel.Analytic31.MDL.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.MDL.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   операций поиска ресурсов с помощью этого класса ресурса со строгим типом.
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
        ///   Ищет локализованный ресурс типа System.Drawing.Icon, аналогичный (Значок).
        /// </summary>
        public static System.Drawing.Icon Welnovel_Analytic31_MDL {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_MDL", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[], аналогичный Byte[] (System.Byte[]).
        /// </summary>
        public static byte[] Default {
            get {
                object obj = ResourceManager.GetObject("Default", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную MDL.png.
        /// </summary>
        public static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Расчёт.
        /// </summary>
        public static string MDLChromatogramType_Calc {
            get {
                return ResourceManager.GetString("MDLChromatogramType_Calc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Количество хроматограмм со спайкингом должно быть не менее 7ми..
        /// </summary>
        public static string MDLExtension_Calculate_The_number_of_spiked_chromatograms_must_be_at_least_7 {
            get {
                return ResourceManager.GetString("MDLExtension_Calculate_The_number_of_spiked_chromatograms_must_be_at_least_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Расчет MDL.
        /// </summary>
        public static string MDLExtension_Name_Расчет_MDL {
            get {
                return ResourceManager.GetString("MDLExtension_Name_Расчет_MDL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную MDL.
        /// </summary>
        public static string MDLSettings_ReportTemplates_MDL {
            get {
                return ResourceManager.GetString("MDLSettings_ReportTemplates_MDL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Отчёт по MDL.
        /// </summary>
        public static string MDLSettings_ReportTemplates_Отчёт_по_MDL {
            get {
                return ResourceManager.GetString("MDLSettings_ReportTemplates_Отчёт_по_MDL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[], аналогичный Byte[] (System.Byte[]).
        /// </summary>
        public static byte[] SlaveTablePeakMDL {
            get {
                object obj = ResourceManager.GetObject("SlaveTablePeakMDL", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
