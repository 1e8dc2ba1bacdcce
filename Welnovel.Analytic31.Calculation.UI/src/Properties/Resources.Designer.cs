namespace Welnovel.Analytic31.Calculation.UI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.Calculation.UI.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Выполняется расчёт....
        /// </summary>
        public static string CalcProgressView_Выполняется_расчёт {
            get {
                return ResourceManager.GetString("CalcProgressView_Выполняется_расчёт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на События.
        /// </summary>
        public static string CalculationView_CalcEventsViewInWindow_События {
            get {
                return ResourceManager.GetString("CalculationView_CalcEventsViewInWindow_События", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка отчёта.
        /// </summary>
        public static string CalculationView_CreateCommands_Настройка_отчёта {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Настройка_отчёта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настроить.
        /// </summary>
        public static string CalculationView_CreateCommands_Настроить {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Настроить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string CalculationView_CreateCommands_Отмена {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Отмена", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчёт.
        /// </summary>
        public static string CalculationView_CreateCommands_Отчёт {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Отчёт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Планировщик.
        /// </summary>
        public static string CalculationView_CreateCommands_Планировщик {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Планировщик", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт.
        /// </summary>
        public static string CalculationView_CreateCommands_Расчёт {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Расчёт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на События.
        /// </summary>
        public static string CalculationView_CreateCommands_События {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_События", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать ярлык на рабочем столе.
        /// </summary>
        public static string CalculationView_CreateCommands_Создать_ярлык_на_рабочем_столе {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Создать_ярлык_на_рабочем_столе", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Справка.
        /// </summary>
        public static string CalculationView_CreateCommands_Справка {
            get {
                return ResourceManager.GetString("CalculationView_CreateCommands_Справка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Построние отчёта....
        /// </summary>
        public static string CalculationView_CreateExecuteReport_Построние_отчёта___ {
            get {
                return ResourceManager.GetString("CalculationView_CreateExecuteReport_Построние_отчёта___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Планировщик - {0}
        ///3.5.3.0 Сборка 04..
        /// </summary>
        public static string CalculationView_CreateSetupWindow_Планировщик___0_ {
            get {
                return ResourceManager.GetString("CalculationView_CreateSetupWindow_Планировщик___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для отображения результата необходимо произвести настройку..
        /// </summary>
        public static string CalculationView_Prepare_Для_отображения_результата_необходимо_произвести_настройку {
            get {
                return ResourceManager.GetString("CalculationView_Prepare_Для_отображения_результата_необходимо_произвести_настройку", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки плана.
        /// </summary>
        public static string CalculationView_SetupPlannerExecute_Настройки_плана {
            get {
                return ResourceManager.GetString("CalculationView_SetupPlannerExecute_Настройки_плана", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть....
        /// </summary>
        public static string CalculationView_SetupPlannerExecute_Открыть___ {
            get {
                return ResourceManager.GetString("CalculationView_SetupPlannerExecute_Открыть___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на План.
        /// </summary>
        public static string CalculationView_SetupPlannerExecute_План {
            get {
                return ResourceManager.GetString("CalculationView_SetupPlannerExecute_План", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить как....
        /// </summary>
        public static string CalculationView_SetupPlannerExecute_Сохранить_как___ {
            get {
                return ResourceManager.GetString("CalculationView_SetupPlannerExecute_Сохранить_как___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время выполнения расчёта возникли ошибки.
        /// </summary>
        public static string CalculationView_ShowReportControl_Во_время_выполнения_расчёта_возникли_ошибки {
            get {
                return ResourceManager.GetString("CalculationView_ShowReportControl_Во_время_выполнения_расчёта_возникли_ошибки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно отобразить результат.
        /// </summary>
        public static string CalculationView_ShowReportControl_Невозможно_отобразить_результат {
            get {
                return ResourceManager.GetString("CalculationView_ShowReportControl_Невозможно_отобразить_результат", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт прерван.
        /// </summary>
        public static string CalculationView_ShowReportControl_Расчёт_прерван {
            get {
                return ResourceManager.GetString("CalculationView_ShowReportControl_Расчёт_прерван", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хроматограммы расчёта.
        /// </summary>
        public static string ChromatogramSelectionViewer_CreateHeaderGroup_Хроматограммы_расчёта {
            get {
                return ResourceManager.GetString("ChromatogramSelectionViewer_CreateHeaderGroup_Хроматограммы_расчёта", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расширение - {0}.
        /// </summary>
        public static string ExtensionNameConverter_Convert_Расширение___0_ {
            get {
                return ResourceManager.GetString("ExtensionNameConverter_Convert_Расширение___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата.
        /// </summary>
        public static string HistorySelection_Дата {
            get {
                return ResourceManager.GetString("HistorySelection_Дата", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на История расчётов.
        /// </summary>
        public static string HistorySelection_История_расчётов {
            get {
                return ResourceManager.GetString("HistorySelection_История_расчётов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название.
        /// </summary>
        public static string HistorySelection_Название {
            get {
                return ResourceManager.GetString("HistorySelection_Название", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на За все время.
        /// </summary>
        public static string HistoryType_All {
            get {
                return ResourceManager.GetString("HistoryType_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на За месяц.
        /// </summary>
        public static string HistoryType_Month {
            get {
                return ResourceManager.GetString("HistoryType_Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на За три месяца.
        /// </summary>
        public static string HistoryType_Month3 {
            get {
                return ResourceManager.GetString("HistoryType_Month3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на За все время.
        /// </summary>
        public static string HistoryType_Year {
            get {
                return ResourceManager.GetString("HistoryType_Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнять отчёт.
        /// </summary>
        public static string ReportEditor_Выполнять_отчёт {
            get {
                return ResourceManager.GetString("ReportEditor_Выполнять_отчёт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать проект, открытый сейчас в аналитике:.
        /// </summary>
        public static string SelectorGroupChromatograms_SelectorGroupChromatograms_Выбрать_проект__открытый_сейчас_в_аналитике {
            get {
                return ResourceManager.GetString("SelectorGroupChromatograms_SelectorGroupChromatograms_Выбрать_проект__открытый_сейчас_в_аналитике", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделить текущую хроматограмму.
        /// </summary>
        public static string SelectorGroupChromatograms_SelectorGroupChromatograms_Выделить_текущую_хроматограмму {
            get {
                return ResourceManager.GetString("SelectorGroupChromatograms_SelectorGroupChromatograms_Выделить_текущую_хроматограмму", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущая хроматограмма.
        /// </summary>
        public static string SelectorGroupChromatograms_SelectorGroupChromatograms_Текущая_хроматограмма {
            get {
                return ResourceManager.GetString("SelectorGroupChromatograms_SelectorGroupChromatograms_Текущая_хроматограмма", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий проект.
        /// </summary>
        public static string SelectorGroupChromatograms_SelectorGroupChromatograms_Текущий_проект {
            get {
                return ResourceManager.GetString("SelectorGroupChromatograms_SelectorGroupChromatograms_Текущий_проект", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Действие.
        /// </summary>
        public static string SmartReportOverride_Действие {
            get {
                return ResourceManager.GetString("SmartReportOverride_Действие", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаблон отчёта.
        /// </summary>
        public static string SmartReportOverride_Шаблон_отчёта {
            get {
                return ResourceManager.GetString("SmartReportOverride_Шаблон_отчёта", resourceCulture);
            }
        }
    }
}
