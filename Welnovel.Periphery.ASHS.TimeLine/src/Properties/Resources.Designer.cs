namespace Welnovel.Periphery.ASHS.TimeLine.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Periphery.ASHS.TimeLine.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Загрузка.
        /// </summary>
        internal static string Stage_Loading {
            get {
                return ResourceManager.GetString("Stage_Loading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Инкубация.
        /// </summary>
        internal static string Stage_Incubation {
            get {
                return ResourceManager.GetString("Stage_Incubation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Пробоотбор.
        /// </summary>
        internal static string Stage_Sampling {
            get {
                return ResourceManager.GetString("Stage_Sampling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Анализ.
        /// </summary>
        internal static string Stage_Analysis {
            get {
                return ResourceManager.GetString("Stage_Analysis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Задержка.
        /// </summary>
        internal static string Stage_Delay {
            get {
                return ResourceManager.GetString("Stage_Delay", resourceCulture);
            }
        }
    }
}
