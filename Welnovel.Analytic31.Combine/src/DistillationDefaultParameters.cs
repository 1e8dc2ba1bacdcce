namespace Welnovel.Analytic31.Combine.Calculations {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Welnovel.Analytic31.Combine.Base;
    using Welnovel.Analytic31.Combine.Properties;

    /// <summary>
    /// Значения параметров для перегонки по умолчанию.
    /// </summary>
    internal static class DistillationDefaultParameters {
        #region Compositions

        /// <summary>
        /// Строка параметра для списка каналов, по которым проводится расчет с использованием детектора ПИД.
        /// </summary>
        public const string NormDetectorKey = "DistillationNormDetector";
        
        /// <summary>
        /// Строка параметра для процента нормализации.
        /// </summary>
        public const string NormPercentKey = "DistillationNormPercent";

        /// <summary>
        /// Параметр для расчета - Qf - интервал, начало.
        /// </summary>
        public const string QfWindowBeginKey = "DistillationQfWindowStart";

        /// <summary>
        /// Значение Qf - интервал, начало, по умолчанию.
        /// </summary>
        public const Double QfWindowBeginDefaultValue = 0.15;

        /// <summary>
        /// Параметр для расчета - Qf - интервал, конец.
        /// </summary>
        public const string QfWindowEndKey = "DistillationQfWindowEnd";

        /// <summary>
        /// Значение Qf - интервал, конец, по умолчанию.
        /// </summary>
        public const Double QfWindowEndDefaultValue = 0.17;

        /// <summary>
        /// Параметр коэффициент перевода.
        /// </summary>
        public const string QfCoefficientKey = "DistillationQfCoefficient";

        /// <summary>
        /// Значение коэффициент перевода по умолчанию.
        /// </summary>
        public const Double QfCoefficientDefaultInRangeValue = 1.93;

        /// <summary>
        /// Значение коэффициент перевода по умолчанию, если хроматограмма выходит за пределы интервала.
        /// </summary>
        public const Double QfCoefficientDefaultOutOfRangeValue = 1;

        /// <summary>
        /// Параметр для расчета - Список стандартных хроматограмм.
        /// </summary>
        public const string StandardChromatogramsKey = "DistillationStandardChromatograms";

        #endregion

        #region Volatility

        /// <summary>
        /// Параметр Исключить сигнал компонента по температуре.
        /// </summary>
        public const string VolatilityByTemperatureKey = "DistillationParamVolatilityByTemperature";

        /// <summary>
        /// Параметр Исключить сигнал компонента по ASTM D5307.
        /// </summary>
        public const string VolatilityByAstmKey = "DistillationParamVolatilityByAstm";

        /// <summary>
        /// Значение Исключить сигнал компонента по температуре по умолчанию.
        /// </summary>
        public const Double VolatilityDefaultValue = 371;

        /// <summary>
        /// Минимальное значение Исключить сигнал компонента по температуре.
        /// </summary>
        public const Double VolatilityMinValue = 126;

        /// <summary>
        /// Максимальное значение Исключить сигнал компонента по температуре.
        /// </summary>
        public const Double VolatilityMaxValue = 615;

        #endregion

        #region Boiling temperature

        /// <summary>
        /// Параметр метод определения температуры вспышки по ISO.
        /// </summary>
        public const string FlashPointModeKey = "DistillationFlashPoint";

        /// <summary>
        /// Параметр метод определения максимальной температуры кипения.
        /// </summary>
        public const string CorrelationModeKey = "DistillationCorrelation";

        /// <summary>
        /// Параметр вычислительный метод.
        /// </summary>
        public const string InterpolationModeKey = "DistillationInterpolation";

        /// <summary>
        /// Параметр Использовать шаг температур для расчета температур кипения.
        /// </summary>
        public const string CorrelationStepKey = "DistillationCorrelationStep";

        /// <summary>
        /// Параметр Рассчитывать температуры кипения образца и стандартного остатка.
        /// </summary>
        public const string CalculateStandardResidueKey = "DistillationCalcStandardResidue";

        #endregion

        #region DG

        /// <summary>
        /// Параметр Температура измерения объемов газа и жидкости для режима Дегазированный газ дистилляцией.
        /// </summary>
        public const string MeteringTemperatureKey = "Gost31369MeasurementTemperature";

        /// <summary>
        /// Параметр Нормальные условия (атмосферное давление) для методов ГОСТ Р 52786-2007, Дг, Дк и УВГК. Дг и Дк.
        /// </summary>
        public const string StandardPressureKey = "Gost31369StandardPressure";
        
        /// <summary>
        /// Параметр Рассчитывать состав и плотность.
        /// </summary>
        public const string CalculateCompositionAndDensity = "DistillationCalculateCompositionAndDensity";
        
        /// <summary>
        /// Параметр Каналы для определения компонентного состава и движения жидкости.
        /// </summary>
        public const string ChannelsForHydrocarbonCompositionKey = "DistillationChannelsForHydrocarbonComposition";

        /// <summary>
        /// Параметр расчета газового фактора.
        /// </summary>
        public const string CalculateGasFactorKey = "DistillationCalculateGasFactor";

        /// <summary>
        /// Параметр Газовый фактор.
        /// </summary>
        public const string GasFactorKey = "DistillationGasFactor";

        /// <summary>
        /// Параметр Газовый фактор по умолчанию.
        /// </summary>
        public const Double GasFactorDefault = 0.2;

        /// <summary>
        /// Параметр Объем ДГ.
        /// </summary>
        public const string DgVolumeKey = "DistillationDgVolume";

        /// <summary>
        /// Параметр Объем ДГ по умолчанию.
        /// </summary>
        public const Double DgVolumeDefault = 0;

        #endregion

        #region Temperatures

        /// <summary>
        /// Параметр Шаг температур кипения.
        /// </summary>
        public const string BoilingTemperatureStepKey = "DistillationStepBoilingTemperature";

        /// <summary>
        /// Параметр Шаг температур кипения по умолчанию.
        /// </summary>
        public const Double BoilingTemperatureStepValue = 10;

        /// <summary>
        /// Параметр Шаг температур кипения, минимальное значение.
        /// </summary>
        public const Double BoilingTemperatureStepMinValue = 0.1;

        /// <summary>
        /// Параметр Шаг температур кипения, максимальное значение.
        /// </summary>
        public const Double BoilingTemperatureStepMaxValue = 100;

        /// <summary>
        /// Параметр Загружать температуры кипения из файла Excel.
        /// </summary>
        public const string FractionsFromXlsx = "DistillationFractionsFromXlsx";

        #endregion

        #region Percent

        /// <summary>
        /// Параметр Шаг процента отгона.
        /// </summary>
        public const string StepOffPercentKey = "DistillationStepOffPercent";

        /// <summary>
        /// Параметр Шаг процента отгона по умолчанию.
        /// </summary>
        public const Double StepOffPercentValue = 5;

        /// <summary>
        /// Параметр Шаг процента отгона, минимальное значение.
        /// </summary>
        public const Double StepOffPercentMinValue = 0.1;

        /// <summary>
        /// Параметр Шаг процента отгона, максимальное значение.
        /// </summary>
        public const Double StepOffPercentMaxValue = 100;

        #endregion

        #region PersonalTemperatures

        /// <summary>
        /// Параметр Шаг температур.
        /// </summary>
        public const string TemperatureStepKey = "DistillationTemperatureStep";

        /// <summary>
        /// Параметр Шаг температур по умолчанию.
        /// </summary>
        public const Double TemperatureStepValue = 10;

        /// <summary>
        /// Параметр Шаг температур, минимальное значение.
        /// </summary>
        public const Double TemperatureStepMinValue = 1;

        /// <summary>
        /// Параметр Шаг температур, максимальное значение.
        /// </summary>
        public const Double TemperatureStepMaxValue = 500;

        /// <summary>
        /// Параметр Загружать температуры кипения из файла Excel.
        /// </summary>
        public const string PointsFromXlsx = "DistillationTemperaturesFromXlsx";

        #endregion

        #region Compositions

        /// <summary>
        /// Параметр расчета состава.
        /// </summary>
        public const string CalculateKey = "DistillationCalculate";

        /// <summary>
        /// Параметр расчета состава по K1.
        /// </summary>
        public const string CalculateK1Key = "DistillationCalculateK1";

        /// <summary>
        /// Параметр расчета состава по Mr.
        /// </summary>
        public const string CalculateMrKey = "DistillationCalculateMr";

        /// <summary>
        /// Значение процента нормализации по умолчанию.
        /// </summary>
        public const Double NormPercentDefaultValue = 100.0;

        #endregion

        #region CtfFirstFractionBeginTemperature

        /// <summary>
        /// Параметр тестовый фильтр - температура начала первой фракции.
        /// </summary>
        public const string CtfBeginTemperatureOfFirstFractionKey = "DistillationFirstFractionBeginTemperature";

        /// <summary>
        /// Значение для проверки параметра "температура начала первой фракции", минимальное значение.
        /// </summary>
        public const int CtfFirstFractionBeginTemperatureMinValue = 36;

        /// <summary>
        /// Значение для проверки параметра "температура начала первой фракции", максимальное значение.
        /// </summary>
        public const int CtfFirstFractionBeginTemperatureMaxValue = 1000;

        /// <summary>
        /// Значение для проверки параметра "температура начала первой фракции", значение по умолчанию.
        /// </summary>
        public const int CtfFirstFractionBeginTemperatureDefaultValue = 36;

        #endregion

        #region CtfFirstFractionEndTemperature

        /// <summary>
        /// Параметр тестовый фильтр - температура окончания первой фракции.
        /// </summary>
        public const string CtfEndTemperatureOfFirstFractionKey = "DistillationFirstFractionEndTemperature";

        /// <summary>
        /// Значение для проверки параметра "температура окончания первой фракции", значение по умолчанию .
        /// </summary>
        public const int CtfFirstFractionEndTemperatureDefaultValue = 60;

        #endregion

        #region GroupIntoCPlus

        /// <summary>
        /// Параметр Получить состав перегонки, объединенной в C+.
        /// </summary>
        public const string GroupIntoCPlusKey = "DistillationGroupIntoCPlus";

        /// <summary>
        /// Параметр Получить состав перегонки, объединенной в C+, начиная с компонента.
        /// </summary>
        public const string CPlusGroupStartingFromKey = "DistillationGroupIntoCPlusStartingFrom";

        /// <summary>
        /// Параметр Получить состав перегонки СПГ, объединенной в C+.
        /// </summary>
        public const string DgGroupIntoCPlusKey = "DistillationGroupIntoCPlusDg";

        /// <summary>
        /// Параметр Получить состав перегонки СПГ, объединенной в C+, начиная с компонента.
        /// </summary>
        public const string DgCPlusGroupStartingFromKey = "DistillationGroupIntoCPlusStartingFromDg";

        /// <summary>
        /// Параметр Получить состав перегонки СПК, объединенной в C+.
        /// </summary>
        public const string DcGroupIntoCPlusKey = "DistillationGroupIntoCPlusDc";

        /// <summary>
        /// Параметр Получить состав перегонки СПК, объединенной в C+, начиная с компонента.
        /// </summary>
        public const string DcCPlusGroupStartingFromKey = "DistillationGroupIntoCPlusStartingFromDc";

        /// <summary>
        /// Параметр Получить состав перегонки НГК, объединенной в C+.
        /// </summary>
        public const string UgcGroupIntoCPlusKey = "DistillationGroupIntoCPlusUgc";

        /// <summary>
        /// Параметр Получить состав перегонки НГК, объединенной в C+, начиная с компонента.
        /// </summary>
        public const string UgcCPlusGroupStartingFromKey = "DistillationGroupIntoCPlusStartingFromUgc";

        /// <summary>
        /// Параметр Получить состав перегонки,с какого компонента объединять в C+ , значение по умолчанию.
        /// </summary>
        public const int CPlusGroupStartingFromDefaultValue = 36;

        /// <summary>
        /// Параметр Получить состав перегонки, с какого компонента объединять в C+, минимальное значение.
        /// </summary>
        public const int CPlusGroupStartingFromMinValue = 5;

        /// <summary>
        /// Параметр Получить состав перегонки, с какого компонента объединять в C+, максимальное значение.
        /// </summary>
        public const int CPlusGroupStartingFromMaxValue = 120;

        #endregion

        #region DistillateByComponent

        /// <summary>
        /// Параметр Получить состав дистиллята по компонентам С1-С6, диапазон от.
        /// </summary>
        public const string DistillationByComponentBeginKey = "DistillationDistillateByComponentBegin";

        /// <summary>
        /// Параметр Получить состав дистиллята по компонентам С1-С40, диапазон до.
        /// </summary>
        public const string DistillationByComponentEndKey = "DistillationDistillateByComponentEnd";

        /// <summary>
        /// Параметр Получить состав дистиллята по компонентам С1-С40, диапазон от по умолчанию.
        /// </summary>
        public const int DistillationByComponentBeginDefaultValue = 6;

        /// <summary>
        /// Параметр Получить состав дистиллята по компонентам С1-С40, диапазон до по умолчанию.
        /// </summary>
        public const int DistillationByComponentEndDefaultValue = 40;

        /// <summary>
        /// Минимальное значение Получить состав дистиллята по компонентам С1-С40, диапазон до.
        /// </summary>
        public const int DistillationByComponentMinValue = 1;

        /// <summary>
        /// Максимальное значение Получить состав дистиллята по компонентам С1-С40, диапазон до.
        /// </summary>
        public const int DistillationByComponentMaxValue = 120;

        #endregion

        #region SearchWindow

        /// <summary>
        /// Параметр окно поиска (%).
        /// </summary>
        public const string DistillationSearchWindowKey = "DistillationSearchWindow";

        /// <summary>
        /// Параметр окно поиска (%), значение по умолчанию.
        /// </summary>
        public const int DistillationSearchWindowDefaultValue = 5;

        #endregion

        #region UseSpecialBounds

        /// <summary>
        /// Параметр Использовать специальные пределы границ.
        /// </summary>
        public const string UseSpecialBoundsKey = "Astm5307UseSpecialBounds";

        /// <summary>
        /// Параметр Использовать специальные пределы границ.
        /// Нижняя граница.
        /// </summary>
        public const string SpecialBoundLowerKey = "Astm5307SpecialBoundLower";

        /// <summary>
        /// Параметр Использовать специальные пределы границ.
        /// Верхняя граница.
        /// </summary>
        public const string SpecialBoundUpperKey = "Astm5307SpecialBoundUpper";

        /// <summary>
        /// Параметр Использовать специальные пределы границ.
        /// Значении по умолчанию.
        /// </summary>
        public const Double SpecialBoundDefault = 0.0;

        #endregion

        #region ConnectWithDha

        /// <summary>
        /// Параметр Присоединить к данным ASTM D7169 вышедшие в метан.
        /// </summary>
        public const string ConnectWithDhaKey = "Astm7169ConnectWithDha";

        /// <summary>
        /// Параметр Присоединить к данным ASTM D7169 вышедшие в метан.
        /// Температура нулевой точки.
        /// </summary>
        public const string ConnectWithDhaTemperatureKey = "Astm7169ConnectWithDhaTemperature";

        /// <summary>
        /// Параметр Присоединить к данным ASTM D7169 вышедшие в метан.
        /// Температура нулевой точки.
        /// Значении по умолчанию.
        /// </summary>
        public const Double ConnectWithDhaTemperatureDefault = 151.0;

        /// <summary>
        /// Параметр Присоединить к данным ASTM D7169 вышедшие в метан.
        /// Температура нулевой точки.
        /// Минимальное значение.
        /// </summary>
        public const Double ConnectWithDhaTemperatureMin = 69.0;

        /// <summary>
        /// Параметр Присоединить к данным ASTM D7169 вышедшие в метан.
        /// Температура нулевой точки.
        /// Максимальное значение.
        /// </summary>
        public const Double ConnectWithDhaTemperatureMax = 174.0;

        #endregion

        #region MethaneType

        /// <summary>
        /// Параметр Способ задания поправки "метан".
        /// </summary>
        public const string MethaneTypeKey = "DistillationMethane";

        #endregion

        #region MethanolType

        /// <summary>
        /// Параметр Способ задания поправки "метанол".
        /// </summary>
        public const string MethanolTypeKey = "DistillationMethanol";

        #endregion

        #region Settings

        /// <summary>
        /// Показывать абсолютные ошибки в составе.
        /// </summary>
        public const string ShowAbsoluteErrorsKey = "Distillation_Composition_ShowAbsoluteErrors";

        /// <summary>
        /// Опция, касающаяся сортировки расчетного состава.
        /// </summary>
        public const string ComponentFractionSortingKey = "DistillationComponentFractionSorting";

        #endregion

        #region Chart

        /// <summary>
        /// Высота графических областей в отчете.
        /// </summary>
        public const string ChartHeightKey = "DistillationChartHeight";

        /// <summary>
        /// Значение высоты графических областей в отчете по умолчанию.
        /// </summary>
        public const Double ChartHeightDefault = 8.0;

        #endregion

        #region Report

        /// <summary>
        /// Округление всех значений в отчёте.
        /// </summary>
        public const string ReportRoundFormatKey = "DistillationReportRoundFormat";

        /// <summary>
        /// Округление всех значений в отчёте по-умолчанию.
        /// </summary>
        public const Int32 ReportRoundFormatDefault = 2;

        /// <summary>
        /// Округление всех значений в отчёте, минимальное значение.
        /// </summary>
        public const Int32 ReportRoundFormatMin = 0;

        /// <summary>
        /// Округление всех значений в отчёте, максимальное значение.
        /// </summary>
        public const Int32 ReportRoundFormatMax = 14;

        #endregion

        #region MultipliedParameters

        /// <summary>
        /// Корректировка результатов расчета.
        /// </summary>
        public const string FormulaCorrection = "DistillationAirCorrection";

        #endregion MultipliedParameters

        /// <summary>
        /// Температура границы определения компонента для света.
        /// </summary>
        public const int CtfComponentBorderTemperature = 36;

        #region ReportSections
        
        #region User defined report sections.
        
        /// <summary>
        /// Все.
        /// </summary>
        public const string RS_ShowAll = "CommonReportShowAll";

        /// <summary>
        /// Работа по нормативной документации.
        /// </summary>
        public const string RS_Settings = "CommonSettings";

        /// <summary>
        /// Хроматограммы.
        /// </summary>
        public const string RS_Chromatograms = "CommonChromatograms";

        /// <summary>
        /// Расчёт газового фактора.
        /// </summary>
        public const string RS_DG_Calculation = "DistillationReportSections_GasFactorCalculation";
        
        /// <summary>
        /// Протокол расчета температур кипения.
        /// </summary>
        public const string RS_CalculationData = "Astm5307CalculationData";

        /// <summary>
        /// Стандартный остаток.
        /// </summary>
        public const string RS_StandardControl = "DistillationReportSections_StandardControl";
        
        /// <summary>
        /// Летучесть.
        /// </summary>
        public const string RS_Volatility = "DistillationVolatility";

        /// <summary>
        /// Температура вспышки.
        /// </summary>
        public const string RS_FlashPoint = "DistillationFlashPoint";

        /// <summary>
        /// Корреляция с D2887 (Variance).
        /// </summary>
        public const string RS_Correlation = "DistillationCorrelationShortTitle";

        /// <summary>
        /// Очень похожие пробы.
        /// </summary>
        public const string RS_DG_Repeatability = "DistillationReportSections_DegassingGasRepeatability";
        
        /// <summary>
        /// Компонентный состав ДГ (в расчёте на пробу в целом).
        /// </summary>
        public const string RS_DG_Composition = "DistillationReportSections_DegassingGasComposition";

        /// <summary>
        /// Физические характеристики ДГ.
        /// </summary>
        public const string RS_DG_PhysicalCharacteristics = "DistillationReportSections_PhysicalCharacteristicsShort";
        
        /// <summary>
        /// Физические характеристики ГС.
        /// </summary>
        public const string RS_SG_PhysicalCharacteristics = "DistillationReportSections_GS_PhysicalCharacteristicsShort";

        /// <summary>
        /// Очень похожие пробы ДК.
        /// </summary>
        public const string RS_DC_Repeatability = "DistillationReportSections_DegassedCondensateRepeatability";

        /// <summary>
        /// Компонентный состав ДК.
        /// </summary>
        public const string RS_DC_Composition = "DistillationReportSections_DegassedCondensateComposition";
        
        /// <summary>
        /// Очень похожие пробы НГК.
        /// </summary>
        public const string RS_UGC_Repeatability = "DistillationReportSections_UnstableGasCondensateRepeatability";

        /// <summary>
        /// Компонентный состав НГК.
        /// </summary>
        public const string RS_UGC_Composition = "DistillationReportSections_UnstableGasCondensateComposition";

        /// <summary>
        /// Детальный компонентный состав НГК.
        /// </summary>
        public const string RS_UGC_DetailedComposition = "DistillationReportSections_UnstableGasCondensateDetailedComposition";

        /// <summary>
        /// Зависимость температуры от процента отгона.
        /// </summary>
        public const string RS_DistillationOffPercent2Temperature = "DistillationChartDistOffPercent2Temperature";
        
        /// <summary>
        /// Линия тренда фракционного состава.
        /// </summary>
        public const string RS_ChartTemperatureFromTime = "DistillationChartTemperatureFromTime";

        /// <summary>
        /// Фракционный состав перегонки по процентам отгона.
        /// </summary>
        public const string RS_FractionalCompositionByDistillatePercentage = "DistillationFractionalCompositionByDistillatePercentage";
        
        /// <summary>
        /// Фракционный состав перегонки по температурам кипения.
        /// </summary>
        public const string RS_FractionalCompositionByDistillationTemperature = "DistillationFractionalCompositionByDistillationTemperature";
        
        /// <summary>
        /// Температура / отгон пользовательской перегонки.
        /// </summary>
        public const string RS_CustomPointsShort = "DistillationCustomCompositionFractionsByTemperatureShort";
        
        /// <summary>
        /// Фракции перегонки.
        /// </summary>
        public const string RS_CompositionFractions = "DistillationCompositionFractions";
        
        /// <summary>
        /// Настроенная перегонка.
        /// </summary>
        public const string RS_CustomCompositionFractions = "DistillationCustomCompositionFractions";
        
        /// <summary>
        /// Состав фракций по компонентам.
        /// </summary>
        public const string RS_CompositionComponentsFractions = "DistillationCompositionComponentsFractions";
        
        /// <summary>
        /// Состав фракций по углеводородным группам.
        /// </summary>
        public const string RS_CompositionGroup = "DistillationCompositionGroup";
        
        /// <summary>
        /// Состав фракций по C6-.
        /// </summary>
        public const string RS_CompositionGroupLight = "DistillationCompositionGroupLight";
        
        /// <summary>
        /// Состав фракций по C6+.
        /// </summary>
        public const string RS_CompositionGroupHeavy = "DistillationCompositionGroupHeavy";
        
        /// <summary>
        /// Состав по компонентам.
        /// </summary>
        public const string RS_CompositionComponents = "DistillationCompositionComponents";
        
        /// <summary>
        /// Профили состава перегонки, объединенной в C+.
        /// </summary>
        public const string RS_GroupProfiles = "DistillationGroupProfiles";
        
        /// <summary>
        /// Состав дистиллята по компонентам.
        /// </summary>
        public const string RS_DistillateByComponent = "DistillationDistillateByComponent";

        /// <summary>
        /// Общей состав.
        /// </summary>
        public const string RS_Composition = "DistillationComposition";

        /// <summary>
        /// Пики.
        /// </summary>
        public const string RS_Peaks = "DistillationPeaks";

        /// <summary>
        /// Слайсы пиков.
        /// </summary>
        public const string RS_Slices = "DistillationReportSlices";

        /// <summary>
        /// Повторяемость.
        /// </summary>
        public const String RS_Repeatability = "CommonRepeatability";

        /// <summary>
        /// Графики "Очень похожие пробы".
        /// </summary>
        public const String RS_ChartRepeatability = "DistillationChartRepeatability";

        #endregion User defined report sections.

        #endregion ReportSections

        #region Parameters

        /// <summary>
        /// This parameter is locked and opens the embedded reference through its action. Its
        /// displayed value comes from resources.
        /// </summary>
        public static Parameter ParamCommonReference()
            => new Parameter { Name = "CommonReference", IsLock = true, Action = ActionId.OpenCommonReferenceEmbedded, Value = Resources.CommonEmbedded };

        /// <summary>
        /// The combustion temperature defaults to the C25 option.
        /// </summary>
        public static Parameter ParamCombustionTemperature()
            => new Parameter { Name = "CommonCombustionTemperature", Value = Gost31369CombustionTemperature.C25 };

        /// <summary>
        /// The metering temperature defaults to the C20 option.
        /// </summary>
        public static Parameter ParamMeteringTemperature()
            => new Parameter { Name = MeteringTemperatureKey, Value = Gost31369MeasurementTemperature.C20 };

        /// <summary>
        /// The pressure defaults to 101.325 and is limited to 90 to 110.
        /// </summary>
        public static Parameter ParamStandardPressure()
            => new Parameter { Name = StandardPressureKey, Value = 101.325, Min = 90, Max = 110 };
        
        /// <summary>
        /// This switch is off by default.
        /// </summary>
        public static Parameter ParamCalculateCompositionAndDensityDG()
            => new Parameter { Name = CalculateCompositionAndDensity, Value = false };
        
        /// <summary>
        /// An empty string is the default, meaning no channels are listed.
        /// </summary>
        public static Parameter ParamChannelsForHydrocarbonComposition()
            => new Parameter { Name = ChannelsForHydrocarbonCompositionKey, Value = "" };

        /// <summary>
        /// This switch is off by default.
        /// </summary>
        public static Parameter ParamCalculateGasFactor()
            => new Parameter { Name = CalculateGasFactorKey, Value = false };

        /// <summary>
        /// The gas factor defaults to 0.2 and must not be negative. No upper limit is set.
        /// </summary>
        public static Parameter ParamGasFactor()
            => new Parameter { Name = GasFactorKey, Value = GasFactorDefault, Min = 0 };

        /// <summary>
        /// The DG volume defaults to 0 and is limited to 0 to 5.
        /// </summary>
        public static Parameter ParamDgVolume()
            => new Parameter { Name = DgVolumeKey, Value = DgVolumeDefault, Min = 0, Max = 5 };

        /// <summary>
        /// The default name is CalculateKey. ParamCalculateK1 and ParamCalculateMr reuse this
        /// method under their own keys, so all three start as Standard.
        /// </summary>
        public static Parameter ParamCalculationType(string nameOrResourceId = CalculateKey)
            => new Parameter { Name = nameOrResourceId, Value = DistillationCalculationType.Standard };

        /// <summary>
        /// This uses the same key as ParamCalculationType but a different enum type, ByGroups. A
        /// reader of this key has to expect either type, depending on which factory created the
        /// parameter.
        /// </summary>
        public static Parameter ParamRepeatableCalculationType()
            => new Parameter { Name = CalculateKey, Value = CompositionCalculationType.ByGroups };

        /// <summary>
        /// This is the same as ParamCalculationType with the K1 key, so it has the same Standard
        /// default.
        /// </summary>
        public static Parameter ParamCalculateK1()
            => ParamCalculationType(CalculateK1Key);

        /// <summary>
        /// This is the same as ParamCalculationType with the Mr key, so it has the same Standard
        /// default.
        /// </summary>
        public static Parameter ParamCalculateMr()
            => ParamCalculationType(CalculateMrKey);

        /// <summary>
        /// The response factor parameter defaults to Relative and is unlocked unless the caller
        /// passes isLock.
        /// </summary>
        public static Parameter ParamResponseFactor(
            string nameOrResourceId, DistillationResponseFactor def = DistillationResponseFactor.Relative, bool isLock = false)
            => new Parameter { Name = nameOrResourceId, Value = def, IsLock = isLock };

        /// <summary>
        /// The calibration units parameter defaults to Molar and is unlocked unless the caller
        /// passes isLock.
        /// </summary>
        public static Parameter ParamCalibrationUnits(
            string nameOrResourceId, DistillationCalibrationUnits def = DistillationCalibrationUnits.Molar, bool isLock = false)
            => new Parameter { Name = nameOrResourceId, Value = def, IsLock = isLock };

        /// <summary>
        /// The boiling temperature step defaults to 10 and is limited to 0.1 to 100.
        /// </summary>
        public static Parameter ParamBoilingTemperatureStep()
            => new Parameter {
                Name = BoilingTemperatureStepKey, Value = BoilingTemperatureStepValue,
                Min = BoilingTemperatureStepMinValue, Max = BoilingTemperatureStepMaxValue
            };

        /// <summary>
        /// The action opens an Excel load. The value starts empty until a file is chosen.
        /// </summary>
        public static Parameter ParamFractionsFromXlsx()
            => new Parameter { Name = FractionsFromXlsx, Action = ActionId.LoadFromExcel, Value = "" };

        /// <summary>
        /// The percent step defaults to 5 and is limited to 0.1 to 100.
        /// </summary>
        public static Parameter ParamDistillationStepOffPercent()
            => new Parameter { Name = StepOffPercentKey, Value = StepOffPercentValue, Min = StepOffPercentMinValue, Max = StepOffPercentMaxValue };

        /// <summary>
        /// The temperature step defaults to 10 and is limited to 1 to 500, a wider range than the
        /// boiling temperature step.
        /// </summary>
        public static Parameter ParamTemperatureStep()
            => new Parameter { Name = TemperatureStepKey, Value = TemperatureStepValue, Min = TemperatureStepMinValue, Max = TemperatureStepMaxValue };

        /// <summary>
        /// This uses the same load-from-Excel action as ParamFractionsFromXlsx, with a separate
        /// key.
        /// </summary>
        public static Parameter ParamPointsFromXlsx()
            => new Parameter { Name = PointsFromXlsx, Action = ActionId.LoadFromExcel, Value = "" };
        
        /// <summary>
        /// The default begin temperature, 36, equals the minimum, so the default is the lowest
        /// value allowed.
        /// </summary>
        public static Parameter ParamCtfFirstFractionBeginTemperature()
            => new Parameter {
                Name = CtfBeginTemperatureOfFirstFractionKey, Value = CtfFirstFractionBeginTemperatureDefaultValue,
                Min = CtfFirstFractionBeginTemperatureMinValue, Max = CtfFirstFractionBeginTemperatureMaxValue
            };

        /// <summary>
        /// The end temperature of the first fraction uses the same range as the begin temperature,
        /// 36 to 1000. Its default of 60 therefore lies inside that range, and the begin default of
        /// 36 sits at the lower bound.
        /// </summary>
        public static Parameter ParamCtfFirstFractionEndTemperature()
            => new Parameter {
                Name = CtfEndTemperatureOfFirstFractionKey, Value = CtfFirstFractionEndTemperatureDefaultValue,
                Min = CtfFirstFractionBeginTemperatureMinValue, Max = CtfFirstFractionBeginTemperatureMaxValue
            };

        /// <summary>
        /// The default value comes from resources rather than a constant, so it follows the
        /// resource text.
        /// </summary>
        public static Parameter ParamNormalizationDetectorId(string nameOrResourceId = NormDetectorKey)
            => new Parameter { Name = nameOrResourceId, Value = Resources.DistillationNormDetectorDefault };

        /// <summary>
        /// The correction is off by default.
        /// </summary>
        public static Parameter ParamFormulaCorrection()
            => new Parameter { Name = FormulaCorrection, Value = false };

        /// <summary>
        /// Grouping into C+ is off by default.
        /// </summary>
        public static Parameter ParamGroupIntoCPlus()
            => new Parameter { Name = GroupIntoCPlusKey, Value = false };

        /// <summary>
        /// The C+ grouping starts from component 36 by default and is limited to 5 to 120. The Dg,
        /// Dc and Ugc variants below use the same three constants.
        /// </summary>
        public static Parameter ParamCPlusGroupStartingFrom()
            => new Parameter {
                Name = CPlusGroupStartingFromKey, Value = CPlusGroupStartingFromDefaultValue,
                Min = CPlusGroupStartingFromMinValue, Max = CPlusGroupStartingFromMaxValue
            };

        /// <summary>
        /// This is the Dg copy of the C+ switch and is off by default, like the general one.
        /// </summary>
        public static Parameter ParamGroupIntoCPlusDg()
            => new Parameter { Name = DgGroupIntoCPlusKey, Value = false };

        /// <summary>
        /// This uses the same default and range as the general C+ start, 36 within 5 to 120.
        /// </summary>
        public static Parameter ParamCPlusGroupStartingFromDg()
            => new Parameter {
                Name = DgCPlusGroupStartingFromKey, Value = CPlusGroupStartingFromDefaultValue,
                Min = CPlusGroupStartingFromMinValue, Max = CPlusGroupStartingFromMaxValue
            };

        /// <summary>
        /// This is the Dc copy of the C+ switch and is off by default.
        /// </summary>
        public static Parameter ParamGroupIntoCPlusDc()
            => new Parameter { Name = DcGroupIntoCPlusKey, Value = false };

        /// <summary>
        /// This uses the same default and range as the general C+ start.
        /// </summary>
        public static Parameter ParamCPlusGroupStartingFromDc()
            => new Parameter {
                Name = DcCPlusGroupStartingFromKey, Value = CPlusGroupStartingFromDefaultValue,
                Min = CPlusGroupStartingFromMinValue, Max = CPlusGroupStartingFromMaxValue
            };

        /// <summary>
        /// This is the Ugc copy of the C+ switch and is off by default.
        /// </summary>
        public static Parameter ParamGroupIntoCPlusUgc()
            => new Parameter { Name = UgcGroupIntoCPlusKey, Value = false };

        /// <summary>
        /// This uses the same default and range as the general C+ start.
        /// </summary>
        public static Parameter ParamCPlusGroupStartingFromUgc()
            => new Parameter {
                Name = UgcCPlusGroupStartingFromKey, Value = CPlusGroupStartingFromDefaultValue,
                Min = CPlusGroupStartingFromMinValue, Max = CPlusGroupStartingFromMaxValue
            };

        /// <summary>
        /// The normalization percent defaults to 100 and has no range limits.
        /// </summary>
        public static Parameter ParamNormPercent()
            => new Parameter { Name = NormPercentKey, Value = NormPercentDefaultValue };

        /// <summary>
        /// The Qf window defaults to 0.15 to 0.17. No Min or Max is set, so the begin value is not
        /// checked against the end value here.
        /// </summary>
        public static Parameter ParamQfWindowBegin()
            => new Parameter { Name = QfWindowBeginKey, Value = QfWindowBeginDefaultValue };

        /// <summary>
        /// The end value has the default 0.17 and no range limits.
        /// </summary>
        public static Parameter ParamQfWindowEnd()
            => new Parameter { Name = QfWindowEndKey, Value = QfWindowEndDefaultValue };

        /// <summary>
        /// Only the in-range coefficient, 1.93, is used as the default. The out-of-range value, 1,
        /// is a separate constant that this parameter does not set.
        /// </summary>
        public static Parameter ParamQfCoefficient()
            => new Parameter { Name = QfCoefficientKey, Value = QfCoefficientDefaultInRangeValue };

        /// <summary>
        /// This parameter is locked, and its value starts empty. It is filled only through its
        /// selection action.
        /// </summary>
        public static Parameter ParamStandardChromatograms()
            => new Parameter { Name = StandardChromatogramsKey, Value = "", Action = ActionId.SelectStandardChromatograms, IsLock = true };

        /// <summary>
        /// This switch is on by default.
        /// </summary>
        public static Parameter ParamVolatilityByAstm()
            => new Parameter { Name = VolatilityByAstmKey, Value = true };

        /// <summary>
        /// This default of 371 has no Min or Max attached, even though limits of 126 and 615 are
        /// declared for it.
        /// </summary>
        public static Parameter ParamVolatilityByTemperature()
            => new Parameter { Name = VolatilityByTemperatureKey, Value = VolatilityDefaultValue };

        /// <summary>
        /// The flash point method defaults to the AstmD56 option.
        /// </summary>
        public static Parameter ParamFlashPointMode()
            => new Parameter { Name = FlashPointModeKey, Value = DistillationFlashPoint.AstmD56 };

        /// <summary>
        /// The correlation method defaults to the AstmD2887 option.
        /// </summary>
        public static Parameter ParamCorrelationMode()
            => new Parameter { Name = CorrelationModeKey, Value = DistillationCorrelation.AstmD2887 };

        /// <summary>
        /// The interpolation method defaults to the Linear option.
        /// </summary>
        public static Parameter ParamInterpolationMode()
            => new Parameter { Name = InterpolationModeKey, Value = DistillationInterpolation.Linear };
        
        /// <summary>
        /// The correlation step reuses the distillation-off percent step values: default 5, range
        /// 0.1 to 100. Changing those constants changes this parameter too.
        /// </summary>
        public static Parameter ParamCorrelationStep()
            => new Parameter {
                Name = CorrelationStepKey, Value = StepOffPercentValue,
                Min = StepOffPercentMinValue, Max = StepOffPercentMaxValue
            };

        /// <summary>
        /// This switch is off by default.
        /// </summary>
        public static Parameter ParamCalculateStandardResidue()
            => new Parameter { Name = CalculateStandardResidueKey, Value = false };

        /// <summary>
        /// The range start defaults to 6 and the range end to 40. Both share the limits 1 to 120,
        /// and neither parameter is limited by the other.
        /// </summary>
        public static Parameter ParamDistillationByComponentBegin()
            => new Parameter { 
                Name = DistillationByComponentBeginKey, Value = DistillationByComponentBeginDefaultValue,
                Min = DistillationByComponentMinValue, Max = DistillationByComponentMaxValue };

        /// <summary>
        /// The range end defaults to 40 within the same 1 to 120 limits as the start.
        /// </summary>
        public static Parameter ParamDistillationByComponentEnd()
            => new Parameter {
                Name = DistillationByComponentEndKey, Value = DistillationByComponentEndDefaultValue,
                Min = DistillationByComponentMinValue, Max = DistillationByComponentMaxValue
            };

        /// <summary>
        /// This is a whole-number percentage, default 5, with no range limits.
        /// </summary>
        public static Parameter ParamSearchWindow()
            => new Parameter { Name = DistillationSearchWindowKey, Value = DistillationSearchWindowDefaultValue };

        /// <summary>
        /// The special bounds switch is off by default.
        /// </summary>
        public static Parameter ParamUseSpecialBounds()
            => new Parameter { Name = UseSpecialBoundsKey, Value = false };

        /// <summary>
        /// The lower bound defaults to 0.0 and must not be negative. No Max is set, and it is not
        /// compared with the upper bound.
        /// </summary>
        public static Parameter ParamSpecialBoundLower()
            => new Parameter { Name = SpecialBoundLowerKey, Value = SpecialBoundDefault, Min = 0 };
            
        /// <summary>
        /// The upper bound defaults to 0.0 and must not be negative. No Max is set.
        /// </summary>
        public static Parameter ParamSpecialBoundUpper()
            => new Parameter { Name = SpecialBoundUpperKey, Value = SpecialBoundDefault, Min = 0 };

        /// <summary>
        /// This switch is off by default.
        /// </summary>
        public static Parameter ParamConnectWithDha()
            => new Parameter { Name = ConnectWithDhaKey, Value = false };

        /// <summary>
        /// The zero-point temperature defaults to 151 and is limited to 69 to 174.
        /// </summary>
        public static Parameter ParamConnectWithDhaTemperature()
            => new Parameter {
                Name = ConnectWithDhaTemperatureKey, Min = ConnectWithDhaTemperatureMin, Max = ConnectWithDhaTemperatureMax,
                Value = ConnectWithDhaTemperatureDefault
            };

        /// <summary>
        /// The methane option defaults to ByAnalysis.
        /// </summary>
        public static Parameter ParamMethaneType()
            => new Parameter { Name = MethaneTypeKey, Value = DistillationMethane.ByAnalysis };

        /// <summary>
        /// The methanol option defaults to Direct.
        /// </summary>
        public static Parameter ParamMethanolType()
            => new Parameter { Name = MethanolTypeKey, Value = DistillationMethanol.Direct };

        /// <summary>
        /// Absolute errors are shown by default.
        /// </summary>
        public static Parameter ParamShowError()
            => new Parameter { Name = ShowAbsoluteErrorsKey, Value = true };

        /// <summary>
        /// The sorting mode defaults to the First option.
        /// </summary>
        public static Parameter ParamComponentFractionSortingMode()
            => new Parameter { Name = ComponentFractionSortingKey, Value = DistillationComponentFractionSortingMode.First };

        /// <summary>
        /// The chart height defaults to 8.0 and has no range limits.
        /// </summary>
        public static Parameter ParamChartHeight()
            => new Parameter { Name = ChartHeightKey, Value = ChartHeightDefault };

        /// <summary>
        /// The number of decimal places defaults to 2 and is limited to 0 to 14.
        /// </summary>
        public static Parameter ParamRoundFormat()
            => new Parameter { Name = ReportRoundFormatKey, Value = ReportRoundFormatDefault, Min = ReportRoundFormatMin, Max = ReportRoundFormatMax };

        /// <summary>
        /// The selected value is the "show all" key, and Values lists the sections that can be
        /// picked one by one. Only these sections are offered in this default set; the other RS_
        /// keys declared above do not appear in this list.
        /// </summary>
        public static Parameter ParamCommonReportSections()
            => new Parameter {
                Name = "CommonReportSections",
                Value = RS_ShowAll,
                Values = new List<String> {
                    RS_Settings, RS_Chromatograms, RS_DistillationOffPercent2Temperature, RS_ChartTemperatureFromTime,
                    RS_FractionalCompositionByDistillatePercentage, RS_FractionalCompositionByDistillationTemperature, RS_CustomPointsShort,
                    RS_CompositionFractions, RS_CustomCompositionFractions, RS_CompositionComponentsFractions,
                    RS_CompositionGroup, RS_CompositionComponents, RS_GroupProfiles, RS_DistillateByComponent, RS_Peaks, RS_Slices },
                Action = ActionId.ColoredSelector, IsLock = true
            };

        /// <summary>
        /// Starting a new PDF page is off by default.
        /// </summary>
        public static Parameter ParamCommonNewPdfPage()
            => new Parameter { Name = "CommonNewPdfPage", Value = false };

        /// <summary>
        /// Gets value of specified distillation parameter by (name and type) or returns default value.
        /// </summary>
        /// <typeparam name="T">Type of needed parameter.</typeparam>
        /// <param name="parameters">Parameters enumerable.</param>
        /// <param name="key">Key for parameter value.</param>
        /// <param name="def">The default value used in case when the specified parameter is not available.</param>
        /// <returns>Parameter value or default value.</returns>
        internal static T GetValueOrDefault<T>(this IEnumerable<Parameter> parameters, string key, T def) {
            // A null parameter collection is allowed and gives def. Names are compared exactly,
            // with case mattering, and only the first parameter with a matching name is used.
            var p = parameters?.FirstOrDefault(x => x.Name == key);
            // When a parameter is found, the fallback passed to ValueAs is default(T), not def. So
            // def is returned only when no parameter has the name.
            return p == null ? def : p.ValueAs(default(T));
        }

        #endregion Parameters

        /// <summary>
        /// Gets default parameters.
        /// </summary>
        public static IEnumerable<Parameter> GetDefaultParameters() =>
            new List<Parameter> {
                // Compositions
                ParamCommonReference(),
                ParamNormalizationDetectorId(NormDetectorKey),
                ParamNormPercent(),
                ParamQfWindowBegin(),
                ParamQfWindowEnd(),
                ParamQfCoefficient(),

                // Oil product fractions
                ParamBoilingTemperatureStep(),
                ParamFractionsFromXlsx(),
                
                // Percent
                ParamDistillationStepOffPercent(),
                ParamTemperatureStep(),
                ParamPointsFromXlsx(),
                
                // Componentn fraction sorting
                ParamComponentFractionSortingMode(),

                // CtfFirstFractionBeginTemperature
                ParamCtfFirstFractionBeginTemperature(),
                // CtfFirstFractionEndTemperature
                ParamCtfFirstFractionEndTemperature(),

                // GroupIntoCPlus
                ParamGroupIntoCPlus(),
                ParamCPlusGroupStartingFrom(),

                // DistillateByComponent
                ParamDistillationByComponentBegin(),
                ParamDistillationByComponentEnd(),

                // Report
                ParamRoundFormat(),
                ParamChartHeight(),
                ParamCommonReportSections(),
                ParamCommonNewPdfPage()
            };
    }
}
