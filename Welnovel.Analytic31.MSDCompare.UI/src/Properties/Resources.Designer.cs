namespace Welnovel.Analytic31.MSDCompare.UI.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.MSDCompare.UI.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Создание спектра {0:F2}.
        /// </summary>
        public static string MSDCompareResultViewControl_AsyncCreateSpectr_Создание_спектра__0_F2_ {
            get {
                return ResourceManager.GetString("MSDCompareResultViewControl_AsyncCreateSpectr_Создание_спектра__0_F2_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  мин.
        /// </summary>
        public static string MSDCompareResultViewControl_AsyncCreateSpectr__мин_ {
            get {
                return ResourceManager.GetString("MSDCompareResultViewControl_AsyncCreateSpectr__мин_", resourceCulture);
            }
        }
    }
}
