namespace Welnovel.Chromatogram.GasAccounting.Process.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.GasAccounting.Process.Properties.Resources", typeof(Resources).Assembly);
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

        public static string Description_Расчет_поправки_для_концентрации_при_учете_выделившегося_газа {
            get {
                return ResourceManager.GetString("Description_Расчет_поправки_для_концентрации_при_учете_выделившегося_газа", resourceCulture);
            }
        }

        public static string EnergyProcess_Group_Экспорт {
            get {
                return ResourceManager.GetString("EnergyProcess_Group_Экспорт", resourceCulture);
            }
        }

        public static string Energy_Icon {
            get {
                return ResourceManager.GetString("Energy_Icon", resourceCulture);
            }
        }

        public static string ProcessName_Учет_выделившегося_газа {
            get {
                return ResourceManager.GetString("ProcessName_Учет_выделившегося_газа", resourceCulture);
            }
        }
    }
}
