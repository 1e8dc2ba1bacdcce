namespace Welnovel.Analytic31.SequenceReview.SettingsEdit.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.SequenceReview.SettingsEdit.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Analyst.
        /// </summary>
        public static string SequenceAnalyst {
            get {
                return ResourceManager.GetString("SequenceAnalyst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на As Method.
        /// </summary>
        public static string SequenceAsMethod {
            get {
                return ResourceManager.GetString("SequenceAsMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Channels.
        /// </summary>
        public static string SequenceChannels {
            get {
                return ResourceManager.GetString("SequenceChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dilution.
        /// </summary>
        public static string SequenceDilution {
            get {
                return ResourceManager.GetString("SequenceDilution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Level.
        /// </summary>
        public static string SequenceLevel {
            get {
                return ResourceManager.GetString("SequenceLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Message.
        /// </summary>
        public static string SequenceMessage {
            get {
                return ResourceManager.GetString("SequenceMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Message Date/Time.
        /// </summary>
        public static string SequenceMessageDateTime {
            get {
                return ResourceManager.GetString("SequenceMessageDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Method.
        /// </summary>
        public static string SequenceMethod {
            get {
                return ResourceManager.GetString("SequenceMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Note.
        /// </summary>
        public static string SequenceNote {
            get {
                return ResourceManager.GetString("SequenceNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Project.
        /// </summary>
        public static string SequenceProject {
            get {
                return ResourceManager.GetString("SequenceProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Repeat.
        /// </summary>
        public static string SequenceRepeat {
            get {
                return ResourceManager.GetString("SequenceRepeat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Runtime, sec.
        /// </summary>
        public static string SequenceRuntime {
            get {
                return ResourceManager.GetString("SequenceRuntime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sequences.
        /// </summary>
        public static string Sequences {
            get {
                return ResourceManager.GetString("Sequences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sample Name.
        /// </summary>
        public static string SequenceSampleName {
            get {
                return ResourceManager.GetString("SequenceSampleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sampler.
        /// </summary>
        public static string SequenceSampler {
            get {
                return ResourceManager.GetString("SequenceSampler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sampling Date.
        /// </summary>
        public static string SequenceSamplingDate {
            get {
                return ResourceManager.GetString("SequenceSamplingDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sampling Location.
        /// </summary>
        public static string SequenceSamplingLocation {
            get {
                return ResourceManager.GetString("SequenceSamplingLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Store logs at least.
        /// </summary>
        public static string SequenceStoreLogs {
            get {
                return ResourceManager.GetString("SequenceStoreLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Store logs at least? days (0 stores unlimited).
        /// </summary>
        public static string SequenceStoreLogsUnlimited {
            get {
                return ResourceManager.GetString("SequenceStoreLogsUnlimited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Type.
        /// </summary>
        public static string SequenceType {
            get {
                return ResourceManager.GetString("SequenceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vial.
        /// </summary>
        public static string SequenceVial {
            get {
                return ResourceManager.GetString("SequenceVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vial 2nd dim.
        /// </summary>
        public static string SequenceVial2 {
            get {
                return ResourceManager.GetString("SequenceVial2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Volume.
        /// </summary>
        public static string SequenceVolume {
            get {
                return ResourceManager.GetString("SequenceVolume", resourceCulture);
            }
        }
    }
}
