namespace Welnovel.Analytic31.RTL.Properties {
    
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
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Analytic31.RTL.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "RTL".
        /// </summary>
        internal static string RtlExtensionName {
            get {
                return ResourceManager.GetString("RtlExtensionName", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на "ExtensionIcon.png".
        /// </summary>
        internal static string ExtensionIcon {
            get {
                return ResourceManager.GetString("ExtensionIcon", resourceCulture);
            }
        }
    }
}
