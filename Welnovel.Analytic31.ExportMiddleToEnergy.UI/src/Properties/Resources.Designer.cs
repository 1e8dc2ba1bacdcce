namespace Welnovel.Analytic31.ExportMiddleToEnergy.UI.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.ExportMiddleToEnergy.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to СКО (Время), %.
        /// </summary>
        public static string ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Время____ {
            get {
                return ResourceManager.GetString("ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Время____", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to СКО (Площадь), %.
        /// </summary>
        public static string ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Площадь____ {
            get {
                return ResourceManager.GetString("ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Площадь____", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to СКО (Высота), %.
        /// </summary>
        public static string ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Высота____ {
            get {
                return ResourceManager.GetString("ExportMiddleToEnergyResultViewControl_CreateAddColumns_СКО__Высота____", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Количество.
        /// </summary>
        public static string ExportMiddleToEnergyResultViewControl_CreateAddColumns_Количество {
            get {
                return ResourceManager.GetString("ExportMiddleToEnergyResultViewControl_CreateAddColumns_Количество", resourceCulture);
            }
        }
    }
}
