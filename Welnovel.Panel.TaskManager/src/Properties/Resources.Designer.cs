namespace Welnovel.Panel.TaskManager.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл ресурса .ResX, а затем перезапустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.TaskManager.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Подготовка к заездам.
        /// </summary>
        internal static string AnalysisPreparation {
            get {
                return ResourceManager.GetString("AnalysisPreparation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подготовка к заездам.
        /// </summary>
        internal static string AnalysisPreparationLog {
            get {
                return ResourceManager.GetString("AnalysisPreparationLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдены новые записи каналов: {0}.
        /// </summary>
        internal static string ChannelsLog {
            get {
                return ResourceManager.GetString("ChannelsLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер заезда.
        /// </summary>
        internal static string CommentTag_AnalysisNumber {
            get {
                return ResourceManager.GetString("CommentTag_AnalysisNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер цикла.
        /// </summary>
        internal static string CommentTag_CycleNumber {
            get {
                return ResourceManager.GetString("CommentTag_CycleNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер порта.
        /// </summary>
        internal static string CommentTag_PortNumber {
            get {
                return ResourceManager.GetString("CommentTag_PortNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер флакона.
        /// </summary>
        internal static string CommentTag_VialNumber {
            get {
                return ResourceManager.GetString("CommentTag_VialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пятница.
        /// </summary>
        internal static string DaysOfWeek_Friday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Friday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Понедельник.
        /// </summary>
        internal static string DaysOfWeek_Monday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Monday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Суббота.
        /// </summary>
        internal static string DaysOfWeek_Saturday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Saturday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воскресенье.
        /// </summary>
        internal static string DaysOfWeek_Sunday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Sunday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Четверг.
        /// </summary>
        internal static string DaysOfWeek_Thursday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Thursday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вторник.
        /// </summary>
        internal static string DaysOfWeek_Tuesday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Tuesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среда.
        /// </summary>
        internal static string DaysOfWeek_Wednesday {
            get {
                return ResourceManager.GetString("DaysOfWeek_Wednesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановлено.
        /// </summary>
        internal static string EventStatus_Disabled {
            get {
                return ResourceManager.GetString("EventStatus_Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнено.
        /// </summary>
        internal static string EventStatus_Finished {
            get {
                return ResourceManager.GetString("EventStatus_Finished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется.
        /// </summary>
        internal static string EventStatus_Processing {
            get {
                return ResourceManager.GetString("EventStatus_Processing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В ожидании.
        /// </summary>
        internal static string EventStatus_Waiting {
            get {
                return ResourceManager.GetString("EventStatus_Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Готовность прибора.
        /// </summary>
        internal static string EventType_Ready {
            get {
                return ResourceManager.GetString("EventType_Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задание времени.
        /// </summary>
        internal static string EventType_Time {
            get {
                return ResourceManager.GetString("EventType_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружен метод {0}.
        /// </summary>
        internal static string MethodLog {
            get {
                return ResourceManager.GetString("MethodLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнен перенос метода {0} в {1}.
        /// </summary>
        internal static string MethodTransferredLog {
            get {
                return ResourceManager.GetString("MethodTransferredLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружен проект {0}.
        /// </summary>
        internal static string ProjectLog {
            get {
                return ResourceManager.GetString("ProjectLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идет выполнение заданий в работе.
        /// </summary>
        internal static string TaskManager_ActiveWorkEngine {
            get {
                return ResourceManager.GetString("TaskManager_ActiveWorkEngine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задача {0} выполнена.
        /// </summary>
        internal static string TaskManager_EventFinished {
            get {
                return ResourceManager.GetString("TaskManager_EventFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задача {0} начата.
        /// </summary>
        internal static string TaskManager_EventStart {
            get {
                return ResourceManager.GetString("TaskManager_EventStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось загрузить {0} {1}.
        /// </summary>
        internal static string TaskManager_ModeNotLoaded {
            get {
                return ResourceManager.GetString("TaskManager_ModeNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение пассивного плана завершено.
        /// </summary>
        internal static string TaskManager_PassivePlanFinished {
            get {
                return ResourceManager.GetString("TaskManager_PassivePlanFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение плана завершено.
        /// </summary>
        internal static string TaskManager_PlanFinished {
            get {
                return ResourceManager.GetString("TaskManager_PlanFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение плана прервано.
        /// </summary>
        internal static string TaskManager_PlanInterrupted {
            get {
                return ResourceManager.GetString("TaskManager_PlanInterrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наполнение серии заданий.
        /// </summary>
        internal static string TaskManager_Sequence {
            get {
                return ResourceManager.GetString("TaskManager_Sequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск приборов...
        /// </summary>
        internal static string TaskManager_Start {
            get {
                return ResourceManager.GetString("TaskManager_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершить работу.
        /// </summary>
        internal static string TaskManager_Stop {
            get {
                return ResourceManager.GetString("TaskManager_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализ.
        /// </summary>
        internal static string TaskManagerChromatogramPurpose_Analysis {
            get {
                return ResourceManager.GetString("TaskManagerChromatogramPurpose_Analysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Базовая линия.
        /// </summary>
        internal static string TaskManagerChromatogramPurpose_Baseline {
            get {
                return ResourceManager.GetString("TaskManagerChromatogramPurpose_Baseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Градуировка.
        /// </summary>
        internal static string TaskManagerChromatogramPurpose_Calibration {
            get {
                return ResourceManager.GetString("TaskManagerChromatogramPurpose_Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Холостая хроматограмма.
        /// </summary>
        internal static string TaskManagerChromatogramPurpose_Idle {
            get {
                return ResourceManager.GetString("TaskManagerChromatogramPurpose_Idle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смесь сравнения.
        /// </summary>
        internal static string TaskManagerChromatogramPurpose_ReferenceMixture {
            get {
                return ResourceManager.GetString("TaskManagerChromatogramPurpose_ReferenceMixture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдены неверные параметры:.
        /// </summary>
        internal static string TaskManagerLog_GetWrongParams {
            get {
                return ResourceManager.GetString("TaskManagerLog_GetWrongParams", resourceCulture);
            }
        }
    }
}
