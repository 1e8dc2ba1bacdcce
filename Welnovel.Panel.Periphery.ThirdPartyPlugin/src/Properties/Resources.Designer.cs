namespace Welnovel.Panel.Periphery.ThirdPartyPlugin.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Panel.Periphery.ThirdPartyPlugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Mode template of the HSS 86.50 headspace sampler (written to the Mode folder).
        /// </summary>
        internal static byte[] HSS_86_50 {
            get { return ((byte[])(ResourceManager.GetObject("HSS_86_50", resourceCulture))); }
        }
        
        /// <summary>
        ///   Mode template of the Master SHS 120 headspace sampler (written to the Mode folder).
        /// </summary>
        internal static byte[] Master_SHS_120 {
            get { return ((byte[])(ResourceManager.GetObject("Master_SHS_120", resourceCulture))); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg== (the plugin icon as base64 PNG; a blank placeholder).
        /// </summary>
        internal static string Icon {
            get { return ResourceManager.GetString("Icon", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Режим.
        /// </summary>
        internal static string Mode_ControlTitle {
            get { return ResourceManager.GetString("Mode_ControlTitle", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Сторонний автодозатор.
        /// </summary>
        internal static string ThirdPartyPlugin_PluginName {
            get { return ResourceManager.GetString("ThirdPartyPlugin_PluginName", resourceCulture); }
        }
    }
}
