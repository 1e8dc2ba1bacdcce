namespace ZensaTia.Peripheral.UI.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZensaTia.Peripheral.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to Calibration.
        /// </summary>
        internal static string CalibrationControl_TabName_Calibration {
            get {
                return ResourceManager.GetString("CalibrationControl_TabName_Calibration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commands.
        /// </summary>
        internal static string CommandControl_TabName_Commands {
            get {
                return ResourceManager.GetString("CommandControl_TabName_Commands", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuration.
        /// </summary>
        internal static string ConfigControl_TabName_Configuration {
            get {
                return ResourceManager.GetString("ConfigControl_TabName_Configuration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mode.
        /// </summary>
        internal static string ModeControl_TabName_Mode {
            get {
                return ResourceManager.GetString("ModeControl_TabName_Mode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sampler mode.
        /// </summary>
        internal static string PluginUI_GetColumnsControl_SamplerMode {
            get {
                return ResourceManager.GetString("PluginUI_GetColumnsControl_SamplerMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solvent/Waste.
        /// </summary>
        internal static string SolventWasteControl_TabName_Solvent_Waste {
            get {
                return ResourceManager.GetString("SolventWasteControl_TabName_Solvent_Waste", resourceCulture);
            }
        }
    }
}
