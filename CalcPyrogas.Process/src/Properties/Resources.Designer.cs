namespace CalcPyrogas.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcPyrogas.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Компоненты с абсолютной градуировкой.
        /// </summary>
        internal static string AbsCalibrationComponents {
            get {
                return ResourceManager.GetString("AbsCalibrationComponents", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to водород,кислород,азот,метан,оксид углерода,диоксид углерода.
        /// </summary>
        internal static string AbsCalibrationComponentsValue {
            get {
                return ResourceManager.GetString("AbsCalibrationComponentsValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ПИД.
        /// </summary>
        internal static string ChannelFid {
            get {
                return ResourceManager.GetString("ChannelFid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ДТП.
        /// </summary>
        internal static string ChannelTcd {
            get {
                return ResourceManager.GetString("ChannelTcd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Массовая доля, %.
        /// </summary>
        internal static string ConcentrationMass {
            get {
                return ResourceManager.GetString("ConcentrationMass", resourceCulture);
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
        ///   Looks up a localized string similar to Расчет состава пирогаза.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ошибка расчета.
        /// </summary>
        internal static string ErrorCalc {
            get {
                return ResourceManager.GetString("ErrorCalc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не найден канал {0}.
        /// </summary>
        internal static string ErrorNotChannel {
            get {
                return ResourceManager.GetString("ErrorNotChannel", resourceCulture);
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
        ///   Looks up a localized string similar to Расчет пирогаза.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
    }
}
