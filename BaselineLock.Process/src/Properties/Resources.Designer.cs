namespace BaselineLock.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BaselineLock.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Конец базовой линии, мин.
        /// </summary>
        internal static string BaselineEnd {
            get {
                return ResourceManager.GetString("BaselineEnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Начало базовой линии, мин.
        /// </summary>
        internal static string BaselineStart {
            get {
                return ResourceManager.GetString("BaselineStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Горизонтальная базовая линия по среднему сигналу в заданном интервале.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Детектор.
        /// </summary>
        internal static string Detector {
            get {
                return ResourceManager.GetString("Detector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ПИД.
        /// </summary>
        internal static string DetectorDefault {
            get {
                return ResourceManager.GetString("DetectorDefault", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Детектор {0} не найден.
        /// </summary>
        internal static string ErrorDetectorNotFound {
            get {
                return ResourceManager.GetString("ErrorDetectorNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Конец базовой линии должен быть больше начала.
        /// </summary>
        internal static string ErrorIncorrectBaselineEnd {
            get {
                return ResourceManager.GetString("ErrorIncorrectBaselineEnd", resourceCulture);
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
        ///   Looks up a localized string similar to Разметка.
        /// </summary>
        internal static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Фиксация базовой линии.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
    }
}
