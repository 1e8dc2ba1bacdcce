namespace Welnovel.Chromatogram.StdVolume.Process.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.StdVolume.Process.Properties.Resources", typeof(Resources).Assembly);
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

        public static string GasPressure {
            get {
                return ResourceManager.GetString("GasPressure", resourceCulture);
            }
        }

        public static string Plugin_Description {
            get {
                return ResourceManager.GetString("Plugin_Description", resourceCulture);
            }
        }

        public static string Plugin_Group {
            get {
                return ResourceManager.GetString("Plugin_Group", resourceCulture);
            }
        }

        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        public static string Plugin_Name {
            get {
                return ResourceManager.GetString("Plugin_Name", resourceCulture);
            }
        }

        public static string RegimeParser_GasRegulator {
            get {
                return ResourceManager.GetString("RegimeParser_GasRegulator", resourceCulture);
            }
        }

        public static string StdVolumeSettings_AmbientPressureFromDetector {
            get {
                return ResourceManager.GetString("StdVolumeSettings_AmbientPressureFromDetector", resourceCulture);
            }
        }

        public static string StdVolumeSettings_AmbientTemperatureFromDetector {
            get {
                return ResourceManager.GetString("StdVolumeSettings_AmbientTemperatureFromDetector", resourceCulture);
            }
        }

        public static string StdVolumeSettings_Dpc {
            get {
                return ResourceManager.GetString("StdVolumeSettings_Dpc", resourceCulture);
            }
        }

        public static string StdVolumeSettings_Overpressure {
            get {
                return ResourceManager.GetString("StdVolumeSettings_Overpressure", resourceCulture);
            }
        }

        public static string StdVolumeSettings_PressureUnit {
            get {
                return ResourceManager.GetString("StdVolumeSettings_PressureUnit", resourceCulture);
            }
        }

        public static string StdVolumeSettings_StdPressure {
            get {
                return ResourceManager.GetString("StdVolumeSettings_StdPressure", resourceCulture);
            }
        }

        public static string StdVolumeSettings_StdTemperature {
            get {
                return ResourceManager.GetString("StdVolumeSettings_StdTemperature", resourceCulture);
            }
        }

        public static string StdVolumeSettings_StdVolume {
            get {
                return ResourceManager.GetString("StdVolumeSettings_StdVolume", resourceCulture);
            }
        }

        public static string StdVolumeSettings_TemperatureUnit {
            get {
                return ResourceManager.GetString("StdVolumeSettings_TemperatureUnit", resourceCulture);
            }
        }

        public static string StdVolumeSettings_Volume {
            get {
                return ResourceManager.GetString("StdVolumeSettings_Volume", resourceCulture);
            }
        }
    }
}
