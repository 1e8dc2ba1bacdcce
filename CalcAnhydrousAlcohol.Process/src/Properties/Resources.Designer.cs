namespace CalcAnhydrousAlcohol.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalcAnhydrousAlcohol.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string CalcDilution {
            get {
                return ResourceManager.GetString("CalcDilution", resourceCulture);
            }
        }
        
        internal static string DefaultUnit {
            get {
                return ResourceManager.GetString("DefaultUnit", resourceCulture);
            }
        }
        
        internal static string DefaultUnitMethanol {
            get {
                return ResourceManager.GetString("DefaultUnitMethanol", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string Dilution {
            get {
                return ResourceManager.GetString("Dilution", resourceCulture);
            }
        }
        
        internal static string Ethanol {
            get {
                return ResourceManager.GetString("Ethanol", resourceCulture);
            }
        }
        
        internal static string EthanolPersent {
            get {
                return ResourceManager.GetString("EthanolPersent", resourceCulture);
            }
        }
        
        internal static string EthanolPersentError {
            get {
                return ResourceManager.GetString("EthanolPersentError", resourceCulture);
            }
        }
        
        internal static string Methanol {
            get {
                return ResourceManager.GetString("Methanol", resourceCulture);
            }
        }
        
        internal static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        internal static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }
        
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
        
        internal static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        internal static byte[] ReportTemplate {
            get {
                object obj = ResourceManager.GetObject("ReportTemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string UnitEthanolWithAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitEthanolWithAbsAlcohol", resourceCulture);
            }
        }
        
        internal static string UnitEthanolWithoutAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitEthanolWithoutAbsAlcohol", resourceCulture);
            }
        }
        
        internal static string UnitMethanolWithAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitMethanolWithAbsAlcohol", resourceCulture);
            }
        }
        
        internal static string UnitMethanolWithoutAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitMethanolWithoutAbsAlcohol", resourceCulture);
            }
        }
        
        internal static string UnitWithAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitWithAbsAlcohol", resourceCulture);
            }
        }
        
        internal static string UnitWithoutAbsAlcohol {
            get {
                return ResourceManager.GetString("UnitWithoutAbsAlcohol", resourceCulture);
            }
        }
    }
}
