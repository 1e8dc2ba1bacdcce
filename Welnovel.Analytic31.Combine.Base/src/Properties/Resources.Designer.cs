namespace Welnovel.Analytic31.Combine.Base.Properties {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Combine.Base.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Данные загружены из файла {0}.
        /// </summary>
        internal static string DataPreparationXlsxImported {
            get { return ResourceManager.GetString("DataPreparationXlsxImported", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Файл {0} открыт в другой программе или не может быть прочитан.
        /// </summary>
        internal static string DataPreparationXlsxOpenInAnotherApp {
            get { return ResourceManager.GetString("DataPreparationXlsxOpenInAnotherApp", resourceCulture); }
        }
    }
}
