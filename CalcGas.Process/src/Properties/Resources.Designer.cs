namespace CalcGas.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcGas.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Не найдена программа расчета параметров газовыделения "Welnovel Gas 2".
        /// </summary>
        internal static string ErrorGasNotFound {
            get {
                return ResourceManager.GetString("ErrorGasNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не выбраны настройки расчета параметров газовыделения.
        /// </summary>
        internal static string ErrorNotCalcSettings {
            get {
                return ResourceManager.GetString("ErrorNotCalcSettings", resourceCulture);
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
        ///   Looks up a localized string similar to Расчет параметров газовыделения.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to %Number% %SampleName% %AnalysisDate%.xml.
        /// </summary>
        internal static string SettingsFileNameDefault {
            get {
                return ResourceManager.GetString("SettingsFileNameDefault", resourceCulture);
            }
        }
    }
}
