namespace Welnovel.Panel.Profile.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // посредством такого средства, как ResGen или Visual Studio.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Panel.Profile.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Анализатор версии x.x.2108.12 не подходит. Необходимо обновить действующую версию на версию 3.12.2108.12 или моложе..
        /// </summary>
        internal static string AnlVersionsControl_Steps1 {
            get {
                return ResourceManager.GetString("AnlVersionsControl_Steps1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} File Created (successfully?: {1}; filename: {2}).
        /// </summary>
        internal static string ChromatographChannel_CreateFile {
            get {
                return ResourceManager.GetString("ChromatographChannel_CreateFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Channel Diagnostics: {0}.
        /// </summary>
        internal static string ChromatographChannel_Diagnostics {
            get {
                return ResourceManager.GetString("ChromatographChannel_Diagnostics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}.
        /// </summary>
        internal static string InstrumentConnectedLog {
            get {
                return ResourceManager.GetString("InstrumentConnectedLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}.
        /// </summary>
        internal static string InstrumentDisconnectedLog {
            get {
                return ResourceManager.GetString("InstrumentDisconnectedLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Method in {0}; Channel: {1}; Name: {2}.
        /// </summary>
        internal static string InstrumentMethod {
            get {
                return ResourceManager.GetString("InstrumentMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение #{0}.
        /// </summary>
        internal static string Profile__NewConnection {
            get {
                return ResourceManager.GetString("Profile__NewConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализатор в профиле {0}.
        /// </summary>
        internal static string Profile_CreateAnalyticProcess {
            get {
                return ResourceManager.GetString("Profile_CreateAnalyticProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прибор в профиле {0} соединен с программой PANEL..
        /// </summary>
        internal static string Profile_InstrumentConnected {
            get {
                return ResourceManager.GetString("Profile_InstrumentConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прибор в профиле {0} разъединен от программы PANEL..
        /// </summary>
        internal static string Profile_InstrumentDisonnected {
            get {
                return ResourceManager.GetString("Profile_InstrumentDisonnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Will be started TaskManager in profile {0}. Interval:{1}.
        /// </summary>
        internal static string Profile_ProcessAutoStartTaskManager {
            get {
                return ResourceManager.GetString("Profile_ProcessAutoStartTaskManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Local project was not set..
        /// </summary>
        internal static string Profile_ProjectNotSet {
            get {
                return ResourceManager.GetString("Profile_ProjectNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}).
        /// </summary>
        internal static string Profile_Units {
            get {
                return ResourceManager.GetString("Profile_Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}).
        /// </summary>
        internal static string Profile_WriteChromatogram {
            get {
                return ResourceManager.GetString("Profile_WriteChromatogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0};Connecting the profile...
        /// </summary>
        internal static string ProfileManager_ConnectTo {
            get {
                return ResourceManager.GetString("ProfileManager_ConnectTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Профиль «{0}» занят и не может использоваться..
        /// </summary>
        internal static string ProfileManager_ProfileBusy {
            get {
                return ResourceManager.GetString("ProfileManager_ProfileBusy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PANEL3 scheduled experiments file (*.scd)|*.scd|All files (*.*)|*.*.
        /// </summary>
        internal static string SchedulerFilePattern {
            get {
                return ResourceManager.GetString("SchedulerFilePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove the wastes...
        /// </summary>
        internal static string SchedulerStopDescription {
            get {
                return ResourceManager.GetString("SchedulerStopDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параллельный анализ.
        /// </summary>
        internal static string SchedulerType_MultiMode {
            get {
                return ResourceManager.GetString("SchedulerType_MultiMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оперативный анализ.
        /// </summary>
        internal static string SchedulerType_SingleMode {
            get {
                return ResourceManager.GetString("SchedulerType_SingleMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}.
        /// </summary>
        internal static string StartAnalysisLog {
            get {
                return ResourceManager.GetString("StartAnalysisLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}.
        /// </summary>
        internal static string StopAnalysisLog {
            get {
                return ResourceManager.GetString("StopAnalysisLog", resourceCulture);
            }
        }
    }
}
