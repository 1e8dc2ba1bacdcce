namespace CalcMassVolume.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcMassVolume.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Концентрация, % масс..
        /// </summary>
        internal static string ConcentrationMass {
            get {
                return ResourceManager.GetString("ConcentrationMass", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Концентрация, % об..
        /// </summary>
        internal static string ConcentrationVolume {
            get {
                return ResourceManager.GetString("ConcentrationVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Плотность.
        /// </summary>
        internal static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Пересчет концентраций из массовых долей в объемные и обратно по плотности пробы и компонентов.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не задана плотность пробы.
        /// </summary>
        internal static string LogDensityNotSet {
            get {
                return ResourceManager.GetString("LogDensityNotSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Нормализация.
        /// </summary>
        internal static string Normalization {
            get {
                return ResourceManager.GetString("Normalization", resourceCulture);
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
        ///   Looks up a localized string similar to Пересчет масса/объем.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Плотность пробы.
        /// </summary>
        internal static string SampleDensity {
            get {
                return ResourceManager.GetString("SampleDensity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Единицы концентрации.
        /// </summary>
        internal static string UnitsDimension {
            get {
                return ResourceManager.GetString("UnitsDimension", resourceCulture);
            }
        }
    }
}
