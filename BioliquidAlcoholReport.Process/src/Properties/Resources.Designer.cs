namespace BioliquidAlcoholReport.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством "StronglyTypedResourceBuilder"
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BioliquidAlcoholReport.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Тип биожидкости.
        /// </summary>
        internal static string BioliquidType {
            get {
                return ResourceManager.GetString("BioliquidType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Кровь.
        /// </summary>
        internal static string BioliquidTypeBlood {
            get {
                return ResourceManager.GetString("BioliquidTypeBlood", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Слюна.
        /// </summary>
        internal static string BioliquidTypeSaliva {
            get {
                return ResourceManager.GetString("BioliquidTypeSaliva", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Моча.
        /// </summary>
        internal static string BioliquidTypeUrina {
            get {
                return ResourceManager.GetString("BioliquidTypeUrina", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Лечебное учреждение.
        /// </summary>
        internal static string Clinic {
            get {
                return ResourceManager.GetString("Clinic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на ЛПУ.
        /// </summary>
        internal static string ClinicDest {
            get {
                return ResourceManager.GetString("ClinicDest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Контрольный компонент.
        /// </summary>
        internal static string ControlComponent {
            get {
                return ResourceManager.GetString("ControlComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        internal static byte[] Database {
            get {
                object obj = ResourceManager.GetObject("Database", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на База данных.
        /// </summary>
        internal static string DataBasePath {
            get {
                return ResourceManager.GetString("DataBasePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Обработка результатов анализа на наличие алкоголя в биожидкостях.
        /// </summary>
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Лечащий врач.
        /// </summary>
        internal static string Doctor {
            get {
                return ResourceManager.GetString("Doctor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Лечащий врач.
        /// </summary>
        internal static string DoctorDest {
            get {
                return ResourceManager.GetString("DoctorDest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Введен неверный тип биожидкости.
        /// </summary>
        internal static string ErrorIncorrectBioliquidType {
            get {
                return ResourceManager.GetString("ErrorIncorrectBioliquidType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Контрольная хроматограмма не найдена.
        /// </summary>
        internal static string ErrorNoChromWithoutISTD {
            get {
                return ResourceManager.GetString("ErrorNoChromWithoutISTD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на В хроматограмме отсутствуют компоненты 
        ///0279.gif|Ацетон
        ///0280.gif|Метанол
        ///0281.gif|Ацетальдегид
        ///0282.gif|Этанол
        ///0283.gif|Пропанол-1, пропанол-2
        ///0284.gif|Изобутанол.
        /// </summary>
        internal static string ErrorNoComponents {
            get {
                return ResourceManager.GetString("ErrorNoComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Невозможно сохранить базу данных. Отчет не создан.
        /// </summary>
        internal static string ErrorSaveDataBase {
            get {
                return ResourceManager.GetString("ErrorSaveDataBase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Этанол.
        /// </summary>
        internal static string Ethanol {
            get {
                return ResourceManager.GetString("Ethanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Лаборант.
        /// </summary>
        internal static string Laborant {
            get {
                return ResourceManager.GetString("Laborant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на В хроматограмме обнаружен только этанол в количестве $(etConc) %.
        /// </summary>
        internal static string OnlyEthanol {
            get {
                return ResourceManager.GetString("OnlyEthanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Больной.
        /// </summary>
        internal static string Patient {
            get {
                return ResourceManager.GetString("Patient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Дата рождения больного.
        /// </summary>
        internal static string PatientBirth {
            get {
                return ResourceManager.GetString("PatientBirth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки Plugin_Icon.
        /// </summary>
        internal static string Plugin_Icon {
            get {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Отчеты.
        /// </summary>
        internal static string ProcessGroup {
            get {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Обработка результатов анализа на наличие алкоголя в биожидкостях.
        /// </summary>
        internal static string ProcessName {
            get {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Пропанол.
        /// </summary>
        internal static string Propanol {
            get {
                return ResourceManager.GetString("Propanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Шаблон протокола с наличием алкоголя.
        /// </summary>
        internal static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Byte[].
        /// </summary>
        internal static byte[] ReportTemplate {
            get {
                object obj = ResourceManager.GetObject("ReportTemplate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Коэффициент чувствительности.
        /// </summary>
        internal static string SensitivityCoefficient {
            get {
                return ResourceManager.GetString("SensitivityCoefficient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на В биожидкости метанол не обнаружен.
        /// </summary>
        internal static string WarnNoEthanol {
            get {
                return ResourceManager.GetString("WarnNoEthanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Номер хроматограммы без ВС.
        /// </summary>
        internal static string WithoutISTD {
            get {
                return ResourceManager.GetString("WithoutISTD", resourceCulture);
            }
        }
    }
}
