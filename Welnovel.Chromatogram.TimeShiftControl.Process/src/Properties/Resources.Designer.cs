namespace Welnovel.Chromatogram.TimeShiftControl.Process.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.TimeShiftControl.Process.Properties.Resources", typeof(Resources).Assembly);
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

        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        public static string TimeShiftControlProcess_Description_Останавливает_планировщик_при_достижении_веришины_пика_критических_значений {
            get {
                return ResourceManager.GetString("TimeShiftControlProcess_Description_Останавливает_планировщик_при_достижении_веришины_пика_критических_значений", resourceCulture);
            }
        }

        public static string TimeShiftControlProcess_Group_Разноe {
            get {
                return ResourceManager.GetString("TimeShiftControlProcess_Group_Разноe", resourceCulture);
            }
        }

        public static string TimeShiftControlProcess_Name_Контроль_смещения_времени {
            get {
                return ResourceManager.GetString("TimeShiftControlProcess_Name_Контроль_смещения_времени", resourceCulture);
            }
        }

        public static string TimeShiftControlProcess_Run_Превышен_предел_расхождения__ {
            get {
                return ResourceManager.GetString("TimeShiftControlProcess_Run_Превышен_предел_расхождения__", resourceCulture);
            }
        }
    }
}
