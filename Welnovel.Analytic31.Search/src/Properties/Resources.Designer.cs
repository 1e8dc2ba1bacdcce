namespace Welnovel.Analytic31.Search.Properties {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Search.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "Расширенный поиск".
        /// </summary>
        public static string SearchExtension_Name_Расширенный_поиск {
            get {
                return ResourceManager.GetString("SearchExtension_Name_Расширенный_поиск", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "ExtensionIcon.png".
        /// </summary>
        public static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }
    }
}
