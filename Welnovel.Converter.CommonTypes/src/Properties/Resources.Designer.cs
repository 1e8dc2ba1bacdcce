namespace Welnovel.Converter.CommonTypes.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурса .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Converter.CommonTypes.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DetectorsHelper_Adc {
            get {
                return ResourceManager.GetString("DetectorsHelper_Adc", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Ccd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Ccd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Ecd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Ecd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Fid {
            get {
                return ResourceManager.GetString("DetectorsHelper_Fid", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Fpd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Fpd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Hid {
            get {
                return ResourceManager.GetString("DetectorsHelper_Hid", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Npd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Npd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Pid {
            get {
                return ResourceManager.GetString("DetectorsHelper_Pid", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Prd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Prd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Tcd {
            get {
                return ResourceManager.GetString("DetectorsHelper_Tcd", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Tcd100 {
            get {
                return ResourceManager.GetString("DetectorsHelper_Tcd100", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Tcd20 {
            get {
                return ResourceManager.GetString("DetectorsHelper_Tcd20", resourceCulture);
            }
        }
        
        internal static string DetectorsHelper_Tcd60 {
            get {
                return ResourceManager.GetString("DetectorsHelper_Tcd60", resourceCulture);
            }
        }
        
        internal static string MyComputer {
            get {
                return ResourceManager.GetString("MyComputer", resourceCulture);
            }
        }
        
        internal static string NetworkGroupsPresenter_Name {
            get {
                return ResourceManager.GetString("NetworkGroupsPresenter_Name", resourceCulture);
            }
        }
        
        internal static string ProjectsManagerPresenter_DeleteProject {
            get {
                return ResourceManager.GetString("ProjectsManagerPresenter_DeleteProject", resourceCulture);
            }
        }
        
        internal static string ProjectsManagerPresenter_DeletingProject {
            get {
                return ResourceManager.GetString("ProjectsManagerPresenter_DeletingProject", resourceCulture);
            }
        }
        
        internal static string Purposes_Analysis {
            get {
                return ResourceManager.GetString("Purposes_Analysis", resourceCulture);
            }
        }
        
        internal static string Purposes_BaseLine {
            get {
                return ResourceManager.GetString("Purposes_BaseLine", resourceCulture);
            }
        }
        
        internal static string Purposes_Calibration {
            get {
                return ResourceManager.GetString("Purposes_Calibration", resourceCulture);
            }
        }
        
        internal static string Purposes_ReferenceMixture {
            get {
                return ResourceManager.GetString("Purposes_ReferenceMixture", resourceCulture);
            }
        }
        
        internal static string Purposes_Test {
            get {
                return ResourceManager.GetString("Purposes_Test", resourceCulture);
            }
        }
    }
}
