namespace Welnovel.Analytic31.CalculationMiddle.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.CalculationMiddle.Properties.Resources", typeof(Resources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка завершена.
        /// </summary>
        public static string CalcMiddle_Calculate_Загрузка_завершена {
            get {
                return ResourceManager.GetString("CalcMiddle_Calculate_Загрузка_завершена", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт выполнен.
        /// </summary>
        public static string CalcMiddle_Calculate_Расчёт_выполнен {
            get {
                return ResourceManager.GetString("CalcMiddle_Calculate_Расчёт_выполнен", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт средних.
        /// </summary>
        public static string CalcMiddle_Name_Расчёт_средних {
            get {
                return ResourceManager.GetString("CalcMiddle_Name_Расчёт_средних", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите хроматограммы для расчёта.
        /// </summary>
        public static string CalculationMiddleSettings_CalculationMiddleSettings_Выберите_хроматограммы_для_расчёта {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_CalculationMiddleSettings_Выберите_хроматограммы_для_" +
                        "расчёта", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Графики отклонений.
        /// </summary>
        public static string CalculationMiddleSettings_ReportTemplates_Графики_отклонений {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_ReportTemplates_Графики_отклонений", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Групповой отчёт.
        /// </summary>
        public static string CalculationMiddleSettings_ReportTemplates_Групповой_отчёт {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_ReportTemplates_Групповой_отчёт", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Детали расчёта средних.
        /// </summary>
        public static string CalculationMiddleSettings_ReportTemplates_Детали_расчёта_средних {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_ReportTemplates_Детали_расчёта_средних", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат расчёта средних.
        /// </summary>
        public static string CalculationMiddleSettings_ReportTemplates_Результат_расчёта_средних {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_ReportTemplates_Результат_расчёта_средних", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Стандартный.
        /// </summary>
        public static string CalculationMiddleSettings_ReportTemplates_Стандартный {
            get {
                return ResourceManager.GetString("CalculationMiddleSettings_ReportTemplates_Стандартный", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную System.Drawing.Icon, похожую на (Значок).
        /// </summary>
        public static System.Drawing.Icon Welnovel_Analytic31_CalculationMiddle {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_CalculationMiddle", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] DefaultMiddle {
            get {
                object obj = ResourceManager.GetObject("DefaultMiddle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string DefaultSettings {
            get {
                return ResourceManager.GetString("DefaultSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку.
        /// </summary>
        public static string Extension_Icon {
            get {
                return ResourceManager.GetString("Extension_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] GroupReport {
            get {
                object obj = ResourceManager.GetObject("GroupReport", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] SlaveAverageDetails {
            get {
                object obj = ResourceManager.GetObject("SlaveAverageDetails", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        public static byte[] SlaveTablePeakAverage {
            get {
                object obj = ResourceManager.GetObject("SlaveTablePeakAverage", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
