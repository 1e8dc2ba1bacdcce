namespace PassivePeripheryCommon.Properties {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PassivePeripheryCommon.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentCulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
        ///   Ищет локализованную строку, похожую на Выполняется.
        /// </summary>
        public static string AnalysisStatus_Analysis {
            get {
                return ResourceManager.GetString("AnalysisStatus_Analysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнено успешно.
        /// </summary>
        public static string AnalysisStatus_Finished {
            get {
                return ResourceManager.GetString("AnalysisStatus_Finished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение прервано оператором.
        /// </summary>
        public static string AnalysisStatus_Interrupted {
            get {
                return ResourceManager.GetString("AnalysisStatus_Interrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Методика не сконфигурирована для выполнения.
        /// </summary>
        public static string AnalysisStatus_Missing {
            get {
                return ResourceManager.GetString("AnalysisStatus_Missing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не учавствует.
        /// </summary>
        public static string AnalysisStatus_NotActive {
            get {
                return ResourceManager.GetString("AnalysisStatus_NotActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В паузе.
        /// </summary>
        public static string AnalysisStatus_Paused {
            get {
                return ResourceManager.GetString("AnalysisStatus_Paused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется метод.
        /// </summary>
        public static string AnalysisStatus_RunMethod {
            get {
                return ResourceManager.GetString("AnalysisStatus_RunMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В ожидании.
        /// </summary>
        public static string AnalysisStatus_Waiting {
            get {
                return ResourceManager.GetString("AnalysisStatus_Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидание до старта.
        /// </summary>
        public static string AnalysisStatus_WaitingStart {
            get {
                return ResourceManager.GetString("AnalysisStatus_WaitingStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        public static string Sequence_AddAnalysis {
            get {
                return ResourceManager.GetString("Sequence_AddAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательность анализов.
        /// </summary>
        public static string Sequence_ControlTitle {
            get {
                return ResourceManager.GetString("Sequence_ControlTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Циклы.
        /// </summary>
        public static string Sequence_Cycles {
            get {
                return ResourceManager.GetString("Sequence_Cycles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string Sequence_DeleteAnalysis {
            get {
                return ResourceManager.GetString("Sequence_DeleteAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер.
        /// </summary>
        public static string Sequence_Number {
            get {
                return ResourceManager.GetString("Sequence_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Sequence_Status {
            get {
                return ResourceManager.GetString("Sequence_Status", resourceCulture);
            }
        }
    }
}
