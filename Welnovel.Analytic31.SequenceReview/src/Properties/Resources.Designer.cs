namespace Welnovel.Analytic31.SequenceReview.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.SequenceReview.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Поиск значка, аналогичного (Значок).
        /// </summary>
        public static System.Drawing.Icon Welnovel_Analytic31_SequenceReview {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_SequenceReview", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] Default {
            get {
                object obj = ResourceManager.GetObject("Default", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на <?xml version="1.0" encoding="utf-8"?>
        ///<GridSettings>
        ///  <Gropings />
        ///  <Filters />
        ///  <Sortings />
        ///</GridSettings>.
        /// </summary>
        public static string DefaultSettings {
            get {
                return ResourceManager.GetString("DefaultSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ExtensionIcon.png.
        /// </summary>
        public static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательность расчётов.
        /// </summary>
        public static string SequenceReviewChromatogramType_Calc {
            get {
                return ResourceManager.GetString("SequenceReviewChromatogramType_Calc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обзор планов.
        /// </summary>
        public static string SequenceReviewExtension_Name_Обзор_планов {
            get {
                return ResourceManager.GetString("SequenceReviewExtension_Name_Обзор_планов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчёт с последовательностью анализов.
        /// </summary>
        public static string SequenceReviewSettings_ReportTemplates_Отчёт_с_последовательностью_анализов {
            get {
                return ResourceManager.GetString("SequenceReviewSettings_ReportTemplates_Отчёт_с_последовательностью_анализов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательность анализов.
        /// </summary>
        public static string SequenceReviewSettings_ReportTemplates_Последовательность_анализов {
            get {
                return ResourceManager.GetString("SequenceReviewSettings_ReportTemplates_Последовательность_анализов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        public static byte[] SlaveTableSequenceReview {
            get {
                object obj = ResourceManager.GetObject("SlaveTableSequenceReview", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
