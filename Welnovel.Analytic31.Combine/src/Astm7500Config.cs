using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Parameter = Welnovel.Analytic31.Combine.Base.Parameter;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Конфигуратор расчета ИТК по АСТМ D7500 + АСТМ D3710.
    /// </summary>
    public class Astm7500Config : DistillationConfigBase
    {
        /// <summary>
        /// Идентификатор детектора, что используется для нормализации по ИТК.
        /// </summary>
        public string NormDetectorId { get; }

        /// <summary>
        /// Конфигуратор расчета ИТК по АСТМ D7500 + АСТМ D3710.
        /// </summary>
        /// <param name="combineSettings">Настройки расчета.</param>
        /// <param name="id">Идентификатор расчета.</param>
        /// <param name="calcName">Название расчета.</param>
        public Astm7500Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            // Read from the parameters under "DistillationNormDetector", falling back to the
            // resource default when absent.
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationNormDetector", Resources.DistillationNormDetectorDefault);
        }

        /// <summary>
        /// Значения параметров расчета по умолчанию.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            // Default parameters shared by Astm7500_15 and Astm7500_24; the norm detector key here
            // must match the one the constructor reads.
            return new[]
                       {
                           DistillationDefaultParameters.ParamCommonReference(),
                           DistillationDefaultParameters.ParamNormalizationDetectorId("DistillationNormDetector"),
                           DistillationDefaultParameters.ParamNormPercent(),
                           DistillationDefaultParameters.ParamQfWindowBegin(),
                           DistillationDefaultParameters.ParamQfWindowEnd(),
                           DistillationDefaultParameters.ParamQfCoefficient(),
                           DistillationDefaultParameters.ParamStandardChromatograms(),
                           DistillationDefaultParameters.ParamVolatilityByAstm(),
                           DistillationDefaultParameters.ParamVolatilityByTemperature(),
                           DistillationDefaultParameters.ParamFlashPointMode(),
                           DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                           DistillationDefaultParameters.ParamFractionsFromXlsx(),
                           DistillationDefaultParameters.ParamDistillationStepOffPercent(),
                           DistillationDefaultParameters.ParamTemperatureStep(),
                           DistillationDefaultParameters.ParamPointsFromXlsx(),
                           DistillationDefaultParameters.ParamCorrelationMode(),
                           DistillationDefaultParameters.ParamInterpolationMode(),
                           DistillationDefaultParameters.ParamCorrelationStep(),
                           DistillationDefaultParameters.ParamComponentFractionSortingMode(),
                           DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                           DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),
                           DistillationDefaultParameters.ParamGroupIntoCPlus(),
                           DistillationDefaultParameters.ParamCPlusGroupStartingFrom(),
                           DistillationDefaultParameters.ParamDistillationByComponentBegin(),
                           DistillationDefaultParameters.ParamDistillationByComponentEnd(),
                           DistillationDefaultParameters.ParamRoundFormat(),
                           DistillationDefaultParameters.ParamChartHeight(),
                           ParamReportSectionsSelector(),
                           DistillationDefaultParameters.ParamCommonNewPdfPage()
                       };
        }

        /// <summary>
        /// Параметр "Выбор разделов для отчета".
        /// </summary>
        /// <returns></returns>
        private static Parameter ParamReportSectionsSelector()
        {
            // Report-section selector; each key must match the string passed to
            // IsIncludeSubSection in the report code, or that section can never be switched on.
            return new Parameter
            {
                // параметр выбор разделов для отчета
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string>
                                        {
                                            "CommonSettings", // по умолчанию показывать
                                            "CommonChromatograms", // по умолчанию показывать
                                            "DistillationReportSections_StandardControl", // стандарт. раздел, по умолчанию скрыт
                                            "DistillationVolatility", // для 7213 летучесть
                                            "DistillationFlashPoint", // для 7213 температура вспышки
                                            "DistillationChartDistOffPercent2Temperature", // график из ASTM 3710, по умолчанию показывать
                                            "DistillationChartTemperatureFromTime", // график из ASTM 7500, по умолчанию скрыт
                                            "DistillationFractionalCompositionByDistillatePercentage", // Массовая доля отобранного дистиллята
                                            "DistillationFractionalCompositionByDistillationTemperature", // Фракционный состав по температуре
                                            "DistillationCustomCompositionFractionsByTemperatureShort", // Заданные пользователем разделения по температуре (краткое)
                                            "DistillationCorrelationShortTitle", // Корреляция температур
                                            "DistillationCompositionFractions",  // Фракционный состав нефтяных фракций
                                            "DistillationCustomCompositionFractions", // Заданные пользователем фракции
                                            "DistillationCompositionComponentsFractions", // Фракционный состав компонентов
                                            "DistillationCompositionGroup", // Групповой состав (от C5 до C15+)
                                            "DistillationCompositionComponents", // Компонентный состав
                                            "DistillationGroupProfiles", // Групповые профили
                                            "DistillationDistillateByComponent", // Дистиллят по компонентам
                                            "CommonRepeatability", // Повторяемость (анализируемая проба/образец). по умолчанию скрыт
                                            "DistillationChartRepeatability", // график повторяемости, по умолчанию скрыт
                                            "DistillationPeaks", // Таблица выделенных пиков. по умолчанию скрыт
                                            "DistillationReportSlices", // Нарезки. по умолчанию скрыт
                                        },
                Action = ActionId.Display4Options,
                IsLock = true,
            };
        }
    }
}
