namespace Welnovel.Reference.Dialog.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Reference.Dialog.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Плотность, кг/куб.м.
        /// </summary>
        public static string AbsoluteDensity_Density {
            get {
                return ResourceManager.GetString("AbsoluteDensity_Density", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string AbsoluteDensity_Temperature {
            get {
                return ResourceManager.GetString("AbsoluteDensity_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддитивный фактор, (А0, А1, А2, А3, А4).
        /// </summary>
        public static string AddFactor_AddFactor {
            get {
                return ResourceManager.GetString("AddFactor_AddFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string AddFactor_Temperature {
            get {
                return ResourceManager.GetString("AddFactor_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка чтения изображения..
        /// </summary>
        public static string ArrayToBrushConverter_LoadingError {
            get {
                return ResourceManager.GetString("ArrayToBrushConverter_LoadingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коэффициент сжимаемости, (У0, У1, У2, У3, У4).
        /// </summary>
        public static string CompressFactor_CompressFactor {
            get {
                return ResourceManager.GetString("CompressFactor_CompressFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string CompressFactor_Temperature {
            get {
                return ResourceManager.GetString("CompressFactor_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Погрешность.
        /// </summary>
        public static string CompressFactor_Uncertainty {
            get {
                return ResourceManager.GetString("CompressFactor_Uncertainty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать.
        /// </summary>
        public static string CopyBehaviorCommands_Copy {
            get {
                return ResourceManager.GetString("CopyBehaviorCommands_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить.
        /// </summary>
        public static string CopyBehaviorCommands_Paste {
            get {
                return ResourceManager.GetString("CopyBehaviorCommands_Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить колонку.
        /// </summary>
        public static string ExTableControl_AddColumn {
            get {
                return ResourceManager.GetString("ExTableControl_AddColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить колонку.
        /// </summary>
        public static string ExTableControl_DeleteColumn {
            get {
                return ResourceManager.GetString("ExTableControl_DeleteColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новая колонка.
        /// </summary>
        public static string ExTableControl_NewColumn {
            get {
                return ResourceManager.GetString("ExTableControl_NewColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Абсолютная погрешность.
        /// </summary>
        public static string ExtraAbsolute {
            get {
                return ResourceManager.GetString("ExtraAbsolute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Абсолютная погрешность при df/dT.
        /// </summary>
        public static string ExtraAbsoluteDC {
            get {
                return ResourceManager.GetString("ExtraAbsoluteDC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Абсолютная погрешность при df/dР.
        /// </summary>
        public static string ExtraAbsoluteDG {
            get {
                return ResourceManager.GetString("ExtraAbsoluteDG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число атомов углерода в цикле.
        /// </summary>
        public static string ExtraAtomsCInCycle {
            get {
                return ResourceManager.GetString("ExtraAtomsCInCycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коэффициент сжимаемости, У.
        /// </summary>
        public static string ExtraCompressFactor {
            get {
                return ResourceManager.GetString("ExtraCompressFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательская корреляция (CoSta).
        /// </summary>
        public static string ExtraCustomCorrelation {
            get {
                return ResourceManager.GetString("ExtraCustomCorrelation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плотность, кг/куб.м.
        /// </summary>
        public static string ExtraDensity {
            get {
                return ResourceManager.GetString("ExtraDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Относительная плотность при стандартных условиях (15 °C; 101,325 кПа).
        /// </summary>
        public static string ExtraDensity156 {
            get {
                return ResourceManager.GetString("ExtraDensity156", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Относительная плотность при стандартных условиях (20 °C; 101,325 кПа).
        /// </summary>
        public static string ExtraDensity20 {
            get {
                return ResourceManager.GetString("ExtraDensity20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диен, I_2ngr.
        /// </summary>
        public static string ExtraDien {
            get {
                return ResourceManager.GetString("ExtraDien", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Энтальпия, H.
        /// </summary>
        public static string ExtraEnthalpy {
            get {
                return ResourceManager.GetString("ExtraEnthalpy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Согласованное значение.
        /// </summary>
        public static string ExtraFixedMr {
            get {
                return ResourceManager.GetString("ExtraFixedMr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Категория.
        /// </summary>
        public static string ExtraFlammability {
            get {
                return ResourceManager.GetString("ExtraFlammability", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фракции, %.
        /// </summary>
        public static string ExtraFractions {
            get {
                return ResourceManager.GetString("ExtraFractions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Группа.
        /// </summary>
        public static string ExtraGroup {
            get {
                return ResourceManager.GetString("ExtraGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопределённость теплоты сгорания (at 15°C &amp; 1013.25 mbar), %.
        /// </summary>
        public static string ExtraHighCombustionHeatUncert {
            get {
                return ResourceManager.GetString("ExtraHighCombustionHeatUncert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плотность при отсутствии давления, кг/куб. м.
        /// </summary>
        public static string ExtraIdealGasDensity {
            get {
                return ResourceManager.GetString("ExtraIdealGasDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высшая теплота сгорания при отсутствии давления, кДж/куб. м.
        /// </summary>
        public static string ExtraIdealGrossHeatingValue {
            get {
                return ResourceManager.GetString("ExtraIdealGrossHeatingValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Низшая теплота сгорания при отсутствии давления, кДж/куб. м.
        /// </summary>
        public static string ExtraIdealNetHeatingValue {
            get {
                return ResourceManager.GetString("ExtraIdealNetHeatingValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индекс.
        /// </summary>
        public static string ExtraIndex {
            get {
                return ResourceManager.GetString("ExtraIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индивидуальный.
        /// </summary>
        public static string ExtraIndividual {
            get {
                return ResourceManager.GetString("ExtraIndividual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на nonmonotonic.
        /// </summary>
        public static string ExtraNonmonotonic {
            get {
                return ResourceManager.GetString("ExtraNonmonotonic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цетановое число.
        /// </summary>
        public static string ExtraOctaneNumberMass {
            get {
                return ResourceManager.GetString("ExtraOctaneNumberMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Молекулярный вес.
        /// </summary>
        public static string ExtraOctaneNumberMolar {
            get {
                return ResourceManager.GetString("ExtraOctaneNumberMolar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Октановое число по агрессивному методу.
        /// </summary>
        public static string ExtraOctaneNumberVolume {
            get {
                return ResourceManager.GetString("ExtraOctaneNumberVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цетановое число, OЧИ2.
        /// </summary>
        public static string ExtraOctNumMass {
            get {
                return ResourceManager.GetString("ExtraOctNumMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Молекулярный вес, OЧИ3.
        /// </summary>
        public static string ExtraOctNumMolar {
            get {
                return ResourceManager.GetString("ExtraOctNumMolar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Октановое число по агрессивному методу, OЧИ1.
        /// </summary>
        public static string ExtraOctNumVolLiq {
            get {
                return ResourceManager.GetString("ExtraOctNumVolLiq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выкл.
        /// </summary>
        public static string ExtraOff {
            get {
                return ResourceManager.GetString("ExtraOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единожды.
        /// </summary>
        public static string ExtraOnce {
            get {
                return ResourceManager.GetString("ExtraOnce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кислород.
        /// </summary>
        public static string ExtraOxygen {
            get {
                return ResourceManager.GetString("ExtraOxygen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр.
        /// </summary>
        public static string ExtraParameter {
            get {
                return ResourceManager.GetString("ExtraParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Эталонный материал.
        /// </summary>
        public static string ExtraReferenceMaterial {
            get {
                return ResourceManager.GetString("ExtraReferenceMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чувствительность.
        /// </summary>
        public static string ExtraSensitivity {
            get {
                return ResourceManager.GetString("ExtraSensitivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string ExtraSettings {
            get {
                return ResourceManager.GetString("ExtraSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sn, (мм^2/сек)/(кг/куб.м).
        /// </summary>
        public static string ExtraSn {
            get {
                return ResourceManager.GetString("ExtraSn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр.
        /// </summary>
        public static string ExtrasTable_Param {
            get {
                return ResourceManager.GetString("ExtrasTable_Param", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string ExtrasTable_Value {
            get {
                return ResourceManager.GetString("ExtrasTable_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Суммирующий фактор согласно ISO 3588-98.
        /// </summary>
        public static string ExtraSumFactor3588 {
            get {
                return ResourceManager.GetString("ExtraSumFactor3588", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коэффициент расширения k, (set to 2).
        /// </summary>
        public static string ExtraSumFactorUncert {
            get {
                return ResourceManager.GetString("ExtraSumFactorUncert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура.
        /// </summary>
        public static string ExtraTemperature {
            get {
                return ResourceManager.GetString("ExtraTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тиолы (массовая доля серы в тиолах).
        /// </summary>
        public static string ExtraThiol {
            get {
                return ResourceManager.GetString("ExtraThiol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предельное допустимое отличие.
        /// </summary>
        public static string ExtraTolerance {
            get {
                return ResourceManager.GetString("ExtraTolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопределённость.
        /// </summary>
        public static string ExtraUncertainty {
            get {
                return ResourceManager.GetString("ExtraUncertainty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип погрешности.
        /// </summary>
        public static string ExtraUncertaintyType {
            get {
                return ResourceManager.GetString("ExtraUncertaintyType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ненасыщенные УВ.
        /// </summary>
        public static string ExtraUnsaturated {
            get {
                return ResourceManager.GetString("ExtraUnsaturated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string ExtraValue {
            get {
                return ResourceManager.GetString("ExtraValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Динамическая вязкость, Па.с.
        /// </summary>
        public static string ExtraViscosityP {
            get {
                return ResourceManager.GetString("ExtraViscosityP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кинематическая вязкость, мм^2/сек.
        /// </summary>
        public static string ExtraViscositySt {
            get {
                return ResourceManager.GetString("ExtraViscositySt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на X0.
        /// </summary>
        public static string ExtraX0 {
            get {
                return ResourceManager.GetString("ExtraX0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на X1.
        /// </summary>
        public static string ExtraX1 {
            get {
                return ResourceManager.GetString("ExtraX1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на X2.
        /// </summary>
        public static string ExtraX2 {
            get {
                return ResourceManager.GetString("ExtraX2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на X3.
        /// </summary>
        public static string ExtraX3 {
            get {
                return ResourceManager.GetString("ExtraX3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на X4.
        /// </summary>
        public static string ExtraX4 {
            get {
                return ResourceManager.GetString("ExtraX4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фугитивность, Ф.
        /// </summary>
        public static string Fugacity_Fugacity {
            get {
                return ResourceManager.GetString("Fugacity_Fugacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление, кгс/кв.см.
        /// </summary>
        public static string Fugacity_Pressure {
            get {
                return ResourceManager.GetString("Fugacity_Pressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string Fugacity_Temperature {
            get {
                return ResourceManager.GetString("Fugacity_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Буфер содержит данные, невозможные в текущей таблице..
        /// </summary>
        public static string GraphicFormula_BufferContainsWrongData {
            get {
                return ResourceManager.GetString("GraphicFormula_BufferContainsWrongData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Теплота сгорания высшая, кДж/моль.
        /// </summary>
        public static string HighCombustionHeat_Heat {
            get {
                return ResourceManager.GetString("HighCombustionHeat_Heat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string HighCombustionHeat_Temperature {
            get {
                return ResourceManager.GetString("HighCombustionHeat_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Погрешность.
        /// </summary>
        public static string HighCombustionHeat_Uncertainty {
            get {
                return ResourceManager.GetString("HighCombustionHeat_Uncertainty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Теплота сгорания низшая, кДж/моль.
        /// </summary>
        public static string LowCombustionHeat_Heat {
            get {
                return ResourceManager.GetString("LowCombustionHeat_Heat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, °C.
        /// </summary>
        public static string LowCombustionHeat_Temperature {
            get {
                return ResourceManager.GetString("LowCombustionHeat_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ацентрический фактор по Питцеру.
        /// </summary>
        public static string MainWindow_AcentricityFactor {
            get {
                return ResourceManager.GetString("MainWindow_AcentricityFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура кипения, °C.
        /// </summary>
        public static string MainWindow_BoilingTemperature {
            get {
                return ResourceManager.GetString("MainWindow_BoilingTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура кипения НКУ (101,3 кПа), °C.
        /// </summary>
        public static string MainWindow_BoilingTemperatureAtNormalConditions {
            get {
                return ResourceManager.GetString("MainWindow_BoilingTemperatureAtNormalConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число атомов углерода.
        /// </summary>
        public static string MainWindow_CarbonAtomsNumber {
            get {
                return ResourceManager.GetString("MainWindow_CarbonAtomsNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Химическая формула.
        /// </summary>
        public static string MainWindow_ChamicalFormula {
            get {
                return ResourceManager.GetString("MainWindow_ChamicalFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Химическая формула (графическая).
        /// </summary>
        public static string MainWindow_ChemicalFormulaGraph {
            get {
                return ResourceManager.GetString("MainWindow_ChemicalFormulaGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Химическая формула (текстовая).
        /// </summary>
        public static string MainWindow_ChemicalFormulaText {
            get {
                return ResourceManager.GetString("MainWindow_ChemicalFormulaText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Колонки.
        /// </summary>
        public static string MainWindow_Columns {
            get {
                return ResourceManager.GetString("MainWindow_Columns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление компонентов.
        /// </summary>
        public static string MainWindow_ComponentsDeleting {
            get {
                return ResourceManager.GetString("MainWindow_ComponentsDeleting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критическое давление, бар.
        /// </summary>
        public static string MainWindow_CriticalPressure {
            get {
                return ResourceManager.GetString("MainWindow_CriticalPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критическая температура, °C.
        /// </summary>
        public static string MainWindow_CriticalTemperature {
            get {
                return ResourceManager.GetString("MainWindow_CriticalTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В выбранной таблице находятся компоненты, тем не менее будет произведена попытка удаления остальных компонентов. Продолжить?.
        /// </summary>
        public static string MainWindow_DeleteComponents {
            get {
                return ResourceManager.GetString("MainWindow_DeleteComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибки.
        /// </summary>
        public static string MainWindow_Errors {
            get {
                return ResourceManager.GetString("MainWindow_Errors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дополнительные параметры.
        /// </summary>
        public static string MainWindow_ExtraParams {
            get {
                return ResourceManager.GetString("MainWindow_ExtraParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Молярная масса, г/моль.
        /// </summary>
        public static string MainWindow_MolarMass {
            get {
                return ResourceManager.GetString("MainWindow_MolarMass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Моторное октановое число.
        /// </summary>
        public static string MainWindow_MotorOctaneNumber {
            get {
                return ResourceManager.GetString("MainWindow_MotorOctaneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новая таблица.
        /// </summary>
        public static string MainWindow_NewTable {
            get {
                return ResourceManager.GetString("MainWindow_NewTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры.
        /// </summary>
        public static string MainWindow_Parameters {
            get {
                return ResourceManager.GetString("MainWindow_Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Столбец предварительно отсортирован по имени компонента независимо от того, в каком порядке перечислены компоненты. Если имя в имени есть опечатки (иероглифы), сортировка может идти не интуитивно. В этом случае имена нужно привести к правильному виду..
        /// </summary>
        public static string MainWindow_PreSortedColumn {
            get {
                return ResourceManager.GetString("MainWindow_PreSortedColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Эталонный файл.
        /// </summary>
        public static string MainWindow_ReferenceFile {
            get {
                return ResourceManager.GetString("MainWindow_ReferenceFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл не подписан. Открыть таблицу с неподписанными данными?.
        /// </summary>
        public static string MainWindow_ReferenceNotSigned {
            get {
                return ResourceManager.GetString("MainWindow_ReferenceNotSigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица подписана..
        /// </summary>
        public static string MainWindow_ReferenceSigned {
            get {
                return ResourceManager.GetString("MainWindow_ReferenceSigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исследовательское октановое число.
        /// </summary>
        public static string MainWindow_ResearchOctaneNumber {
            get {
                return ResourceManager.GetString("MainWindow_ResearchOctaneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить параметры по умолчанию?.
        /// </summary>
        public static string MainWindow_ResetSettings {
            get {
                return ResourceManager.GetString("MainWindow_ResetSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление насыщенного пара, абсолютное (СТБ 1276), кПа..
        /// </summary>
        public static string MainWindow_SaturatedSteamPreasure_STB1276 {
            get {
                return ResourceManager.GetString("MainWindow_SaturatedSteamPreasure_STB1276", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление насыщенного пара, атм.
        /// </summary>
        public static string MainWindow_SaturatedSteamPressure {
            get {
                return ResourceManager.GetString("MainWindow_SaturatedSteamPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Есть несохранённые изменения в таблице компонентов.
        ///Изменения будут потеряны..
        /// </summary>
        public static string MainWindow_SaveChanges {
            get {
                return ResourceManager.GetString("MainWindow_SaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Существует несохранённые изменения.
        ///Сохранить перед закрытием?.
        /// </summary>
        public static string MainWindow_SaveChangesInReference {
            get {
                return ResourceManager.GetString("MainWindow_SaveChangesInReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск.
        /// </summary>
        public static string MainWindow_Search {
            get {
                return ResourceManager.GetString("MainWindow_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        public static string MainWindow_Settings {
            get {
                return ResourceManager.GetString("MainWindow_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сброса настроек.
        /// </summary>
        public static string MainWindow_SettingsReseting {
            get {
                return ResourceManager.GetString("MainWindow_SettingsReseting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подписи файла.
        ///Сохранить изменения в локальную копию файла?.
        /// </summary>
        public static string MainWindow_SignError {
            get {
                return ResourceManager.GetString("MainWindow_SignError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Синонимы.
        /// </summary>
        public static string MainWindow_Synonyms {
            get {
                return ResourceManager.GetString("MainWindow_Synonyms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблицы.
        /// </summary>
        public static string MainWindow_Tables {
            get {
                return ResourceManager.GetString("MainWindow_Tables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Коэффициента сжимаемости.
        /// </summary>
        public static string MainWindow_Temp2CompressFactor {
            get {
                return ResourceManager.GetString("MainWindow_Temp2CompressFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Абсолютной плотности.
        /// </summary>
        public static string MainWindow_Temperature2AbsoluteDensity {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2AbsoluteDensity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Фюгасити.
        /// </summary>
        public static string MainWindow_Temperature2Fugasity {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2Fugasity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Высшей теплоты сгорания.
        /// </summary>
        public static string MainWindow_Temperature2HighCombustionHeat {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2HighCombustionHeat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Низшей теплоты сгорания.
        /// </summary>
        public static string MainWindow_Temperature2LowCombustionHeat {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2LowCombustionHeat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Давления насыщенных паров.
        /// </summary>
        public static string MainWindow_Temperature2SaturatedSteamPressure {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2SaturatedSteamPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура, калькулятор Суммирующего фактора.
        /// </summary>
        public static string MainWindow_Temperature2SummFactor {
            get {
                return ResourceManager.GetString("MainWindow_Temperature2SummFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный пароль для подписи файла.
        /// </summary>
        public static string MainWindow_WrongPassword {
            get {
                return ResourceManager.GetString("MainWindow_WrongPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать.
        /// </summary>
        public static string MenuItem_Copy {
            get {
                return ResourceManager.GetString("MenuItem_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить.
        /// </summary>
        public static string MenuItem_Paste {
            get {
                return ResourceManager.GetString("MenuItem_Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите пароль.
        /// </summary>
        public static string PasswordDialog_EnterPassword {
            get {
                return ResourceManager.GetString("PasswordDialog_EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ок.
        /// </summary>
        public static string PasswordDialog_Ok {
            get {
                return ResourceManager.GetString("PasswordDialog_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль для подписи эталонной таблицы.
        /// </summary>
        public static string PasswordDialog_PasswordForSign {
            get {
                return ResourceManager.GetString("PasswordDialog_PasswordForSign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компоненты.
        /// </summary>
        public static string ReferenceWrapper_Components {
            get {
                return ResourceManager.GetString("ReferenceWrapper_Components", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копия.
        /// </summary>
        public static string ReferenceWrapper_Copy {
            get {
                return ResourceManager.GetString("ReferenceWrapper_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копия {0}.
        /// </summary>
        public static string ReferenceWrapper_CopyIndex {
            get {
                return ResourceManager.GetString("ReferenceWrapper_CopyIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось сохранить локальную копию эталонной таблицы. Для того, чтобы пересохранить таблицу под той же подписью, нужно указать другое имя в поле &quot;Эталонный файл&quot; (например, к имени таблицы нужно приписать номер версии..
        /// </summary>
        public static string ReferenceWrapper_IsSigned_CanNotSave {
            get {
                return ResourceManager.GetString("ReferenceWrapper_IsSigned_CanNotSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый эталон.
        /// </summary>
        public static string ReferenceWrapper_NewReferenceItem {
            get {
                return ResourceManager.GetString("ReferenceWrapper_NewReferenceItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить файл как.
        /// </summary>
        public static string ReferenceWrapper_SaveReferenceAS {
            get {
                return ResourceManager.GetString("ReferenceWrapper_SaveReferenceAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить копию как.
        /// </summary>
        public static string ReferenceWrapper_SaveReferenceCopy {
            get {
                return ResourceManager.GetString("ReferenceWrapper_SaveReferenceCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить таблицу.
        /// </summary>
        public static string RoutedUICommand_AddTable {
            get {
                return ResourceManager.GetString("RoutedUICommand_AddTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистить таблицу.
        /// </summary>
        public static string RoutedUICommand_ClearTable {
            get {
                return ResourceManager.GetString("RoutedUICommand_ClearTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить таблицу.
        /// </summary>
        public static string RoutedUICommand_DeleteTable {
            get {
                return ResourceManager.GetString("RoutedUICommand_DeleteTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить настройки.
        /// </summary>
        public static string RoutedUICommand_ResetSettings {
            get {
                return ResourceManager.GetString("RoutedUICommand_ResetSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string RoutedUICommand_Save {
            get {
                return ResourceManager.GetString("RoutedUICommand_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить как.
        /// </summary>
        public static string RoutedUICommand_SaveAs {
            get {
                return ResourceManager.GetString("RoutedUICommand_SaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подписать таблицу.
        /// </summary>
        public static string RoutedUICommand_SignReference {
            get {
                return ResourceManager.GetString("RoutedUICommand_SignReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компонент.
        /// </summary>
        public static string Sensitivity_Component {
            get {
                return ResourceManager.GetString("Sensitivity_Component", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чувствительность dФ/[Ф(%масс)].
        /// </summary>
        public static string Sensitivity_Sensitivity {
            get {
                return ResourceManager.GetString("Sensitivity_Sensitivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый эталон.
        /// </summary>
        public static string StringToReferenceConverter_NewReference {
            get {
                return ResourceManager.GetString("StringToReferenceConverter_NewReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Давление, бар.
        /// </summary>
        public static string TemperaturesToPressures_Pressure {
            get {
                return ResourceManager.GetString("TemperaturesToPressures_Pressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура (°C).
        /// </summary>
        public static string TemperaturesToPressures_Temperature {
            get {
                return ResourceManager.GetString("TemperaturesToPressures_Temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рассчёт параметров компонентов природного газа.
        /// </summary>
        public static string Window_Title {
            get {
                return ResourceManager.GetString("Window_Title", resourceCulture);
            }
        }
    }
}
