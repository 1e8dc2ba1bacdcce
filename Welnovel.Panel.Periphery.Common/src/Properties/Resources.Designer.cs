namespace Welnovel.Panel.Periphery.Common.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Periphery.Common.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Default channel.
        /// </summary>
        internal static string ComponentInfo_Default_ComponentChannelName {
            get {
                return ResourceManager.GetString("ComponentInfo_Default_ComponentChannelName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Default component.
        /// </summary>
        internal static string ComponentInfo_Default_ComponentName {
            get {
                return ResourceManager.GetString("ComponentInfo_Default_ComponentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на К.
        /// </summary>
        internal static string ModeName_Default {
            get {
                return ResourceManager.GetString("ModeName_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From above.
        /// </summary>
        internal static string RinseType_FromAbove {
            get {
                return ResourceManager.GetString("RinseType_FromAbove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From vials.
        /// </summary>
        internal static string RinseType_FromVials {
            get {
                return ResourceManager.GetString("RinseType_FromVials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Analysis.
        /// </summary>
        internal static string SampleInfoChromatogramPurpose_Analysis {
            get {
                return ResourceManager.GetString("SampleInfoChromatogramPurpose_Analysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Baseline.
        /// </summary>
        internal static string SampleInfoChromatogramPurpose_Baseline {
            get {
                return ResourceManager.GetString("SampleInfoChromatogramPurpose_Baseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Calibration.
        /// </summary>
        internal static string SampleInfoChromatogramPurpose_Calibration {
            get {
                return ResourceManager.GetString("SampleInfoChromatogramPurpose_Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Idle.
        /// </summary>
        internal static string SampleInfoChromatogramPurpose_Idle {
            get {
                return ResourceManager.GetString("SampleInfoChromatogramPurpose_Idle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Reference mixture.
        /// </summary>
        internal static string SampleInfoChromatogramPurpose_ReferenceMixture {
            get {
                return ResourceManager.GetString("SampleInfoChromatogramPurpose_ReferenceMixture", resourceCulture);
            }
        }
    }
}
