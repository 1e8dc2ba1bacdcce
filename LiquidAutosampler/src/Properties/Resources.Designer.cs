namespace LiquidAutosampler.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   (Written for this project: the first commit's LiquidAutosampler reads these names; the texts are
    ///   those of the same names in the LAS2 plugin's resources.)
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LiquidAutosampler.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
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
        ///   Ищет локализованную строку, похожую на Ввод последовательности анализов.
        /// </summary>
        public static string AnalysesEditorName {
            get {
                return ResourceManager.GetString("AnalysesEditorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим обслуживания.
        /// </summary>
        public static string AutoSampler_ServiceMode {
            get {
                return ResourceManager.GetString("AutoSampler_ServiceMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ручная коррекция.
        /// </summary>
        public static string Calibration {
            get {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение стекла промывочного растворителя А.
        /// </summary>
        public static string Calibration_SolventAPosition {
            get {
                return ResourceManager.GetString("Calibration_SolventAPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение стекла промывочного растворителя С.
        /// </summary>
        public static string Calibration_SolventCPosition {
            get {
                return ResourceManager.GetString("Calibration_SolventCPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Шаг количество.
        /// </summary>
        public static string Calibration_StepNumber {
            get {
                return ResourceManager.GetString("Calibration_StepNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение крана.
        /// </summary>
        public static string Calibration_TapPosition {
            get {
                return ResourceManager.GetString("Calibration_TapPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиция 1 флакона.
        /// </summary>
        public static string Calibration_Vial1Position {
            get {
                return ResourceManager.GetString("Calibration_Vial1Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиция 61 флакона.
        /// </summary>
        public static string Calibration_Vial61Position {
            get {
                return ResourceManager.GetString("Calibration_Vial61Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение промывочного порта.
        /// </summary>
        public static string Calibration_WashingPortPosition {
            get {
                return ResourceManager.GetString("Calibration_WashingPortPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детали анализов.
        /// </summary>
        public static string ConfigurationEditorName {
            get {
                return ResourceManager.GetString("ConfigurationEditorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доп объём.
        /// </summary>
        public static string Configuration_AdditionalVolume {
            get {
                return ResourceManager.GetString("Configuration_AdditionalVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отбор воздуха.
        /// </summary>
        public static string Configuration_AirSegment {
            get {
                return ResourceManager.GetString("Configuration_AirSegment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость каретки.
        /// </summary>
        public static string Configuration_CarriageSpeed {
            get {
                return ResourceManager.GetString("Configuration_CarriageSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формируемый объём.
        /// </summary>
        public static string Configuration_DozeVolume {
            get {
                return ResourceManager.GetString("Configuration_DozeVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объём пуста.
        /// </summary>
        public static string Configuration_EmptyVolume {
            get {
                return ResourceManager.GetString("Configuration_EmptyVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка ввода.
        /// </summary>
        public static string Configuration_InjectionDelay {
            get {
                return ResourceManager.GetString("Configuration_InjectionDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость иглы.
        /// </summary>
        public static string Configuration_NeedleSpeed {
            get {
                return ResourceManager.GetString("Configuration_NeedleSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коэффициент перелова.
        /// </summary>
        public static string Configuration_OverflowCoefficient {
            get {
                return ResourceManager.GetString("Configuration_OverflowCoefficient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задержка выбора.
        /// </summary>
        public static string Configuration_SelectionDelay {
            get {
                return ResourceManager.GetString("Configuration_SelectionDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость анализа шприца.
        /// </summary>
        public static string Configuration_SyringeAnalysisSpeed {
            get {
                return ResourceManager.GetString("Configuration_SyringeAnalysisSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина шкалы шприца.
        /// </summary>
        public static string Configuration_SyringeScaleLength {
            get {
                return ResourceManager.GetString("Configuration_SyringeScaleLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объём шприца.
        /// </summary>
        public static string Configuration_SyringeVolume {
            get {
                return ResourceManager.GetString("Configuration_SyringeVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость промывки шприца.
        /// </summary>
        public static string Configuration_SyringeWashingSpeed {
            get {
                return ResourceManager.GetString("Configuration_SyringeWashingSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа толстой иглы - флакон с пробой.
        /// </summary>
        public static string Configuration_ThickNeedleInletDepthInSampleVial {
            get {
                return ResourceManager.GetString("Configuration_ThickNeedleInletDepthInSampleVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа толстой иглы - флакон с растворителем.
        /// </summary>
        public static string Configuration_ThickNeedleInletDepthInSolventVial {
            get {
                return ResourceManager.GetString("Configuration_ThickNeedleInletDepthInSolventVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа толстой иглы - промывочный порт.
        /// </summary>
        public static string Configuration_ThickNeedleInletDepthInWashingPort {
            get {
                return ResourceManager.GetString("Configuration_ThickNeedleInletDepthInWashingPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа тонкой иглы - флакон с пробой.
        /// </summary>
        public static string Configuration_ThinNeedleInletDepthInSampleVial {
            get {
                return ResourceManager.GetString("Configuration_ThinNeedleInletDepthInSampleVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа тонкой иглы - флакон с растворителем.
        /// </summary>
        public static string Configuration_ThinNeedleInletDepthInSolventVial {
            get {
                return ResourceManager.GetString("Configuration_ThinNeedleInletDepthInSolventVial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа тонкой иглы - кран.
        /// </summary>
        public static string Configuration_ThinNeedleInletDepthInTap {
            get {
                return ResourceManager.GetString("Configuration_ThinNeedleInletDepthInTap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина входа тонкой иглы - промывочный порт.
        /// </summary>
        public static string Configuration_ThinNeedleInletDepthInWashingPort {
            get {
                return ResourceManager.GetString("Configuration_ThinNeedleInletDepthInWashingPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий метод.
        /// </summary>
        public static string CurrentMethod {
            get {
                return ResourceManager.GetString("CurrentMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .LAS2.
        /// </summary>
        public static string DefaultFileExtension {
            get {
                return ResourceManager.GetString("DefaultFileExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на *.LAS2|Автомобильный пробоотборник (*.LAS2).
        /// </summary>
        public static string FilterFilesByExtension {
            get {
                return ResourceManager.GetString("FilterFilesByExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на /Welnovel.Periphery.LAS2;component/Resources/welnovel_logo-48x48.ico.
        /// </summary>
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Инициализация.
        /// </summary>
        public static string InitializationWindow {
            get {
                return ResourceManager.GetString("InitializationWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сообщения.
        /// </summary>
        public static string LogMessage {
            get {
                return ResourceManager.GetString("LogMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим.
        /// </summary>
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детали режима.
        /// </summary>
        public static string ModeEditorName {
            get {
                return ResourceManager.GetString("ModeEditorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие методики анализа.
        /// </summary>
        public static string OpeningMethod {
            get {
                return ResourceManager.GetString("OpeningMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Автомобильный пробоотборник.
        /// </summary>
        public static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Считываю режим....
        /// </summary>
        public static string ReadMode {
            get {
                return ResourceManager.GetString("ReadMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение режима.
        /// </summary>
        public static string SaveMode {
            get {
                return ResourceManager.GetString("SaveMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение методики анализа.
        /// </summary>
        public static string SavingMethod {
            get {
                return ResourceManager.GetString("SavingMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить анализ.
        /// </summary>
        public static string SequenceAddAnalysis {
            get {
                return ResourceManager.GetString("SequenceAddAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить анализ.
        /// </summary>
        public static string SequenceDeleteAnalysis {
            get {
                return ResourceManager.GetString("SequenceDeleteAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Провален.
        /// </summary>
        public static string Test_Failed {
            get {
                return ResourceManager.GetString("Test_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Успешно.
        /// </summary>
        public static string Test_Passed {
            get {
                return ResourceManager.GetString("Test_Passed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервис.
        /// </summary>
        public static string Test_Service {
            get {
                return ResourceManager.GetString("Test_Service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тестирования запущен.
        /// </summary>
        public static string Test_StartTest {
            get {
                return ResourceManager.GetString("Test_StartTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопознанное устройство.
        /// </summary>
        public static string UnknownDevice {
            get {
                return ResourceManager.GetString("UnknownDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат числа для параметра {0}.
        /// </summary>
        public static string Validation_ValueFormatError {
            get {
                return ResourceManager.GetString("Validation_ValueFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение параметра {0} выходит за допустимые пределы диапазона {1} - {2}.
        /// </summary>
        public static string Validation_ValueRangeOut {
            get {
                return ResourceManager.GetString("Validation_ValueRangeOut", resourceCulture);
            }
        }
    }
}
