namespace EvrelioAutosampler.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    resourceMan = new global::System.Resources.ResourceManager("EvrelioAutosampler.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Запуск последовательности.
        /// </summary>
        internal static string Engine_Start {
            get { return ResourceManager.GetString("Engine_Start", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Виала {0}: {1}.
        /// </summary>
        internal static string Engine_Vial {
            get { return ResourceManager.GetString("Engine_Vial", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the plugin icon as base64 PNG (a blank placeholder).
        /// </summary>
        internal static string Icon {
            get { return ResourceManager.GetString("Icon", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Автодозатор Evrelio.
        /// </summary>
        internal static string PluginName {
            get { return ResourceManager.GetString("PluginName", resourceCulture); }
        }
    }
}
