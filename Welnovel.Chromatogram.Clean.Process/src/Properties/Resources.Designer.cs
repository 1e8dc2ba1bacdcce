namespace Welnovel.Chromatogram.Clean.Process.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.Clean.Process.Properties.Resources", typeof(Resources).Assembly);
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

        public static string CleanProcess_Description {
            get {
                return ResourceManager.GetString("CleanProcess_Description", resourceCulture);
            }
        }

        public static string CleanProcess_Group {
            get {
                return ResourceManager.GetString("CleanProcess_Group", resourceCulture);
            }
        }

        public static string CleanProcess_Info {
            get {
                return ResourceManager.GetString("CleanProcess_Info", resourceCulture);
            }
        }

        public static string CleanProcess_Name {
            get {
                return ResourceManager.GetString("CleanProcess_Name", resourceCulture);
            }
        }

        public static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
    }
}
