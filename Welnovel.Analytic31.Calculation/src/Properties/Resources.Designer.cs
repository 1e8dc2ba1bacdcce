namespace Welnovel.Analytic31.Calculation.Properties {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Calculation.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на "Шаблон с данным идентификатором уже зарегестрирован {0}".
        /// </summary>
        internal static string AllReportTemplates_RegisterTemplate_Шаблон_с_данным_идентификатором_уже_зарегестрирован__0_ {
            get {
                return ResourceManager.GetString("AllReportTemplates_RegisterTemplate_Шаблон_с_данным_идентификатором_уже_зарегестрирован__0_", resourceCulture);
            }
        }
    }
}
