namespace CalcISTDConcentration.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcISTDConcentration.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to мг/мл.
        /// </summary>
        internal static string ConcUnit {
            get {
                return ResourceManager.GetString("ConcUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Расчет концентрации внутреннего стандарта по массе стандарта и объему растворителя.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Имя внутреннего стандарта.
        /// </summary>
        internal static string IstdName {
            get {
                return ResourceManager.GetString("IstdName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не задано имя внутреннего стандарта.
        /// </summary>
        internal static string IstdNameEmpty {
            get {
                return ResourceManager.GetString("IstdNameEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Внутренний стандарт не найден.
        /// </summary>
        internal static string IstdNotFound {
            get {
                return ResourceManager.GetString("IstdNotFound", resourceCulture);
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
        ///   Looks up a localized string similar to Концентрация внутреннего стандарта.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Объем растворителя.
        /// </summary>
        internal static string SolventVolume {
            get {
                return ResourceManager.GetString("SolventVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Объем растворителя равен нулю.
        /// </summary>
        internal static string SolventVolumeZero {
            get {
                return ResourceManager.GetString("SolventVolumeZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Масса стандарта.
        /// </summary>
        internal static string StandardMass {
            get {
                return ResourceManager.GetString("StandardMass", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Масса стандарта равна нулю.
        /// </summary>
        internal static string StandardMassZero {
            get {
                return ResourceManager.GetString("StandardMassZero", resourceCulture);
            }
        }
    }
}
