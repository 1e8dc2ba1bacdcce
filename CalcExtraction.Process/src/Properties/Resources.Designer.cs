namespace CalcExtraction.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcExtraction.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Единицы концентрации анализа.
        /// </summary>
        internal static string ConcentrationUnits {
            get {
                return ResourceManager.GetString("ConcentrationUnits", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Единицы концентрации градуировки.
        /// </summary>
        internal static string ConcentrationUnitsForCalibration {
            get {
                return ResourceManager.GetString("ConcentrationUnitsForCalibration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Расчет разбавления пробы по объемам экстракта и пробы.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Объем экстракта.
        /// </summary>
        internal static string ExtractVolume {
            get {
                return ResourceManager.GetString("ExtractVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chart.
        /// </summary>
        internal static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Расчеты.
        /// </summary>
        internal static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Расчет экстракции.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Объем пробы.
        /// </summary>
        internal static string SampleVolume {
            get {
                return ResourceManager.GetString("SampleVolume", resourceCulture);
            }
        }
    }
}
