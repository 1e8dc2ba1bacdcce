namespace Welnovel.Chromatogram.Model.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Chromatogram.Model.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на "%1 %2 %3 %4 %5 %6 %7 %8 %9%0".
        /// </summary>
        public static string BaseProcess__group_Пользовательские {
            get {
                return ResourceManager.GetString("BaseProcess__group_Пользовательские", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Не определено».
        /// </summary>
        public static string CalcTypeColor_None {
            get {
                return ResourceManager.GetString("CalcTypeColor_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК Нефтей».
        /// </summary>
        public static string CalcTypeColor_SimDisCrude {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisCrude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК ИУ».
        /// </summary>
        public static string CalcTypeColor_SimDisDHA {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisDHA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК ТЯЖ.ФР.».
        /// </summary>
        public static string CalcTypeColor_SimDisHeavyPart {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisHeavyPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК Разд.Газов».
        /// </summary>
        public static string CalcTypeColor_SimDisSeparatedGas {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisSeparatedGas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК СТ bit».
        /// </summary>
        public static string CalcTypeColor_SimDisStabilizedLiquid {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisStabilizedLiquid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК стандарт».
        /// </summary>
        public static string CalcTypeColor_SimDisStandard {
            get {
                return ResourceManager.GetString("CalcTypeColor_SimDisStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Не определено».
        /// </summary>
        public static string CalcTypeName_None {
            get {
                return ResourceManager.GetString("CalcTypeName_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК Нефтей».
        /// </summary>
        public static string CalcTypeName_SimDisCrude {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisCrude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК ИУ».
        /// </summary>
        public static string CalcTypeName_SimDisDHA {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisDHA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК ТЯЖ.ФР.».
        /// </summary>
        public static string CalcTypeName_SimDisHeavyPart {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisHeavyPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК Разд.Газов»
        /// </summary>
        public static string CalcTypeName_SimDisSeparatedGas {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisSeparatedGas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК СТ bit».
        /// </summary>
        public static string CalcTypeName_SimDisStabilizedLiquid {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisStabilizedLiquid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «ИТК стандарт».
        /// </summary>
        public static string CalcTypeName_SimDisStandard {
            get {
                return ResourceManager.GetString("CalcTypeName_SimDisStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «{0} ~&gt; {1}„.
        /// </summary>
        public static string CalibrationPoint_ToString_Quantity {
            get {
                return ResourceManager.GetString("CalibrationPoint_ToString_Quantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «{0} ~&gt; {1}„.
        /// </summary>
        public static string CalibrationPoint_ToString_Responce {
            get {
                return ResourceManager.GetString("CalibrationPoint_ToString_Responce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «=0».
        /// </summary>
        public static string CalibrationStatistics_Degree_EQ0 {
            get {
                return ResourceManager.GetString("CalibrationStatistics_Degree_EQ0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «&gt;0».
        /// </summary>
        public static string CalibrationStatistics_Degree_GT0 {
            get {
                return ResourceManager.GetString("CalibrationStatistics_Degree_GT0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «&lt;0».
        /// </summary>
        public static string CalibrationStatistics_Degree_LT0 {
            get {
                return ResourceManager.GetString("CalibrationStatistics_Degree_LT0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Градуировка с внешним стандартом».
        /// </summary>
        public static string CalibrationType_ExternalStandard {
            get {
                return ResourceManager.GetString("CalibrationType_ExternalStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Градуировка с внутренним стандартом».
        /// </summary>
        public static string CalibrationType_InternalStandard {
            get {
                return ResourceManager.GetString("CalibrationType_InternalStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Внутренний стандарт с учетом эффективного объема пробы».
        /// </summary>
        public static string CalibrationType_InternalStandardWithEffectiveVolume {
            get {
                return ResourceManager.GetString("CalibrationType_InternalStandardWithEffectiveVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Не определено».
        /// </summary>
        public static string CalibrationType_None {
            get {
                return ResourceManager.GetString("CalibrationType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Анализ».
        /// </summary>
        public static string ChromatogramPurpose_Analysis {
            get {
                return ResourceManager.GetString("ChromatogramPurpose_Analysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Базовая линия».
        /// </summary>
        public static string ChromatogramPurpose_Baseline {
            get {
                return ResourceManager.GetString("ChromatogramPurpose_Baseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Градуировка».
        /// </summary>
        public static string ChromatogramPurpose_Calibration {
            get {
                return ResourceManager.GetString("ChromatogramPurpose_Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Эталонная смесь».
        /// </summary>
        public static string ChromatogramPurpose_ReferenceMixture {
            get {
                return ResourceManager.GetString("ChromatogramPurpose_ReferenceMixture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Арифметическое среднее».
        /// </summary>
        public static string ConcentrationAverage_Arithmetic {
            get {
                return ResourceManager.GetString("ConcentrationAverage_Arithmetic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Равноточное „.
        /// </summary>
        public static string ConcentrationAverage_EquallyAccuracy {
            get {
                return ResourceManager.GetString("ConcentrationAverage_EquallyAccuracy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Разноточное».
        /// </summary>
        public static string ConcentrationAverage_VaryingAccuracy {
            get {
                return ResourceManager.GetString("ConcentrationAverage_VaryingAccuracy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Расчёт отменён».
        /// </summary>
        public static string DataProcessing_ProcessException_Расчёт_отменён {
            get {
                return ResourceManager.GetString("DataProcessing_ProcessException_Расчёт_отменён", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Площадь».
        /// </summary>
        public static string DefaultResponse_Area {
            get {
                return ResourceManager.GetString("DefaultResponse_Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Высота».
        /// </summary>
        public static string DefaultResponse_Height {
            get {
                return ResourceManager.GetString("DefaultResponse_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Не определен».
        /// </summary>
        public static string DefaultResponse_None {
            get {
                return ResourceManager.GetString("DefaultResponse_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «({0})».
        /// </summary>
        public static string Extras_ToString_Extras {
            get {
                return ResourceManager.GetString("Extras_ToString_Extras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Мнимое сохранение».
        /// </summary>
        public static string FileDataProvider_AsyncSave_Мнимое_сохранение {
            get {
                return ResourceManager.GetString("FileDataProvider_AsyncSave_Мнимое_сохранение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Хроматограммы (*.{0})|*.{0}|Методы (*.{1})|*.{1}».
        /// </summary>
        public static string FileStore_GetDefaultSaveDialog_Хроматограммы___0____0__Методы___1____1_ {
            get {
                return ResourceManager.GetString("FileStore_GetDefaultSaveDialog_Хроматограммы___0____0__Методы___1____1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Линейный».
        /// </summary>
        public static string IdentificationIndex_Linear {
            get {
                return ResourceManager.GetString("IdentificationIndex_Linear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Логарифмический».
        /// </summary>
        public static string IdentificationIndex_Logarithmic {
            get {
                return ResourceManager.GetString("IdentificationIndex_Logarithmic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Точное время».
        /// </summary>
        public static string IdentificationWindow_ExactRetention {
            get {
                return ResourceManager.GetString("IdentificationWindow_ExactRetention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Большая площадь».
        /// </summary>
        public static string IdentificationWindow_MaxArea {
            get {
                return ResourceManager.GetString("IdentificationWindow_MaxArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Большая высота».
        /// </summary>
        public static string IdentificationWindow_MaxHeight {
            get {
                return ResourceManager.GetString("IdentificationWindow_MaxHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Дополнительный диапазон».
        /// </summary>
        public static string IntegrationTemplate_Correction {
            get {
                return ResourceManager.GetString("IntegrationTemplate_Correction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Отключены».
        /// </summary>
        public static string IntegrationTemplate_Disabled {
            get {
                return ResourceManager.GetString("IntegrationTemplate_Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Повторное интегрирование».
        /// </summary>
        public static string IntegrationTemplate_Recreation {
            get {
                return ResourceManager.GetString("IntegrationTemplate_Recreation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Неизвестно».
        /// </summary>
        public static string Item_ToString_IdUnknown {
            get {
                return ResourceManager.GetString("Item_ToString_IdUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Удаление».
        /// </summary>
        public static string LogOperation_Delete {
            get {
                return ResourceManager.GetString("LogOperation_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Ошибка».
        /// </summary>
        public static string LogOperation_Error {
            get {
                return ResourceManager.GetString("LogOperation_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Выполнение».
        /// </summary>
        public static string LogOperation_Execute {
            get {
                return ResourceManager.GetString("LogOperation_Execute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Вставка».
        /// </summary>
        public static string LogOperation_Insert {
            get {
                return ResourceManager.GetString("LogOperation_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Обновление».
        /// </summary>
        public static string LogOperation_Update {
            get {
                return ResourceManager.GetString("LogOperation_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Ошибки».
        /// </summary>
        public static string MessageType_Error {
            get {
                return ResourceManager.GetString("MessageType_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Информация».
        /// </summary>
        public static string MessageType_Info {
            get {
                return ResourceManager.GetString("MessageType_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Предупреждения».
        /// </summary>
        public static string MessageType_Warn {
            get {
                return ResourceManager.GetString("MessageType_Warn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «МСД».
        /// </summary>
        public static string MsdWork_GetName_МСД {
            get {
                return ResourceManager.GetString("MsdWork_GetName_МСД", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Подтверждающий».
        /// </summary>
        public static string PeakIdentification_Confirmative {
            get {
                return ResourceManager.GetString("PeakIdentification_Confirmative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Реперный».
        /// </summary>
        public static string PeakIdentification_Reper {
            get {
                return ResourceManager.GetString("PeakIdentification_Reper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Необнаруженный».
        /// </summary>
        public static string PeakIdentification_Undetected {
            get {
                return ResourceManager.GetString("PeakIdentification_Undetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Обычный».
        /// </summary>
        public static string PeakIdentification_Usual {
            get {
                return ResourceManager.GetString("PeakIdentification_Usual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Площадь».
        /// </summary>
        public static string PeakResponse_Area {
            get {
                return ResourceManager.GetString("PeakResponse_Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Высота».
        /// </summary>
        public static string PeakResponse_Height {
            get {
                return ResourceManager.GetString("PeakResponse_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Двойной перендикулар».
        /// </summary>
        public static string PeakWeight_DD {
            get {
                return ResourceManager.GetString("PeakWeight_DD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Нормализация».
        /// </summary>
        public static string PeakWeight_NC {
            get {
                return ResourceManager.GetString("PeakWeight_NC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Нормированная нормализация».
        /// </summary>
        public static string PeakWeight_NCC {
            get {
                return ResourceManager.GetString("PeakWeight_NCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Нет».
        /// </summary>
        public static string PeakWeight_None {
            get {
                return ResourceManager.GetString("PeakWeight_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «X».
        /// </summary>
        public static string PeakWeight_X {
            get {
                return ResourceManager.GetString("PeakWeight_X", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Двойной X».
        /// </summary>
        public static string PeakWeight_XX {
            get {
                return ResourceManager.GetString("PeakWeight_XX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Y».
        /// </summary>
        public static string PeakWeight_Y {
            get {
                return ResourceManager.GetString("PeakWeight_Y", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Двойной Y».
        /// </summary>
        public static string PeakWeight_YY {
            get {
                return ResourceManager.GetString("PeakWeight_YY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Все».
        /// </summary>
        public static string SignificanceCheck_All {
            get {
                return ResourceManager.GetString("SignificanceCheck_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Граничные».
        /// </summary>
        public static string SignificanceCheck_Boundary {
            get {
                return ResourceManager.GetString("SignificanceCheck_Boundary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «Без проверки».
        /// </summary>
        public static string SignificanceCheck_None {
            get {
                return ResourceManager.GetString("SignificanceCheck_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «({0} {1})».
        /// </summary>
        public static string TimeResponse_ToString_Responce {
            get {
                return ResourceManager.GetString("TimeResponse_ToString_Responce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на «({0} {1})».
        /// </summary>
        public static string TimeResponse_ToString_Time {
            get {
                return ResourceManager.GetString("TimeResponse_ToString_Time", resourceCulture);
            }
        }
    }
}
