namespace Welnovel.Analytic31.RAC.Process.Properties
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурсов .ResX и снова запустите ResGen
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.RAC.Process.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string FormulaPlugin_Icon {
            get {
                return ResourceManager.GetString("FormulaPlugin_Icon", resourceCulture);
            }
        }
        
        internal static string Process_Description_Расчёт_относительной_интенсивности_масс_в_масс_спектре_ {
            get {
                return ResourceManager.GetString("Process_Description_Расчёт_относительной_интенсивности_масс_в_масс_спектре_", resourceCulture);
            }
        }
        
        internal static string Process_Group_МСД {
            get {
                return ResourceManager.GetString("Process_Group_МСД", resourceCulture);
            }
        }
        
        internal static string Process_Name_R_A_C_ {
            get {
                return ResourceManager.GetString("Process_Name_R_A_C_", resourceCulture);
            }
        }
        
        internal static string RAC {
            get {
                return ResourceManager.GetString("RAC", resourceCulture);
            }
        }
        
        internal static string RACCalculation_Calculate_RAC___0___не_найден {
            get {
                return ResourceManager.GetString("RACCalculation_Calculate_RAC___0___не_найден", resourceCulture);
            }
        }
        
        internal static string RACCalculation_Calculate_МСД_спектр_отсутсвует {
            get {
                return ResourceManager.GetString("RACCalculation_Calculate_МСД_спектр_отсутсвует", resourceCulture);
            }
        }
        
        internal static string RACDataStorage_Refresh_По_умолчанию {
            get {
                return ResourceManager.GetString("RACDataStorage_Refresh_По_умолчанию", resourceCulture);
            }
        }
        
        internal static byte[] Report {
            get {
                return ((byte[])(ResourceManager.GetObject("Report", resourceCulture)));
            }
        }
    }
}
