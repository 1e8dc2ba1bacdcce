namespace Intervals.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Intervals.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Ошибка коррекции площадей: сумма площадей изменилась.
        /// </summary>
        internal static string CorrectionError {
            get {
                return ResourceManager.GetString("CorrectionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не выбран детектор для интервала {0}-{1}.
        /// </summary>
        internal static string ErrorChannelNotSelected {
            get {
                return ResourceManager.GetString("ErrorChannelNotSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Интервалы {0} и {1} перекрываются.
        /// </summary>
        internal static string ErrorIntervalsOverride {
            get {
                return ResourceManager.GetString("ErrorIntervalsOverride", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не задан базовый пик для интервала {0}-{1}.
        /// </summary>
        internal static string InfoNotSetBasicPeak {
            get {
                return ResourceManager.GetString("InfoNotSetBasicPeak", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Исходная площадь.
        /// </summary>
        internal static string InitialArea {
            get {
                return ResourceManager.GetString("InitialArea", resourceCulture);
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
        ///   Looks up a localized string similar to Интервалы.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
    }
}
