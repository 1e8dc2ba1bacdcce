/*
 * Reads the settings for the internal-standard distillation calculation and supplies its default
 * parameter list. The constructor takes the normalization detector id from the parameters and
 * fixes the calculation type. The static helpers describe the selectable report sections and the
 * passport-keys parameter.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm5442_17Config : DistillationConfigBase
    {
        /// <summary>
        /// This name is used both for the parameter created in ParamReportKeys and as the key
        /// passed when the settings table is built for the report.
        /// </summary>
        public const string PassportKeys = "Astm5442Keys";

        public string NormDetectorId { get; private set; }


        /// <summary>
        /// The base constructor runs first, so setting CalculateK1 afterwards replaces whatever
        /// value the base assigned.
        /// </summary>
        public Astm5442_17Config(CombineSettings combineSettings, string id, string calcName):base(combineSettings, id, calcName)
        {
            // The parameter name must match the one given to ParamNormalizationDetectorId below.
            // When it is absent, the default from the resources is used.
            NormDetectorId = CalculationSettings.Parameters.GetValueOrDefault("DistillationNormDetector", Resources.DistillationNormDetectorDefault);

            CalculateK1 = DistillationCalculationType.ByGroupsByParaffin;
        }


        /// <summary>
        /// Returns the fourteen default parameters in display order. This list is wrapped by
        /// DefaultSettings into new calculation settings.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            return new[]
                       {
                           DistillationDefaultParameters.ParamCommonReference(),
                           DistillationDefaultParameters.ParamNormalizationDetectorId("DistillationNormDetector"),
                           DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                           DistillationDefaultParameters.ParamFractionsFromXlsx(),
                           DistillationDefaultParameters.ParamDistillationStepOffPercent(),
                           DistillationDefaultParameters.ParamTemperatureStep(),
                           DistillationDefaultParameters.ParamPointsFromXlsx(),
                           DistillationDefaultParameters.ParamGroupIntoCPlus(),
                           DistillationDefaultParameters.ParamCPlusGroupStartingFrom(),
                           DistillationDefaultParameters.ParamRoundFormat(),
                           DistillationDefaultParameters.ParamChartHeight(),
                           ParamReportSectionsSelector(),
                           DistillationDefaultParameters.ParamCommonNewPdfPage(),
                           ParamReportKeys()
                       };
        }

        /// <summary>
        /// The listed values are the section keys tested by IsIncludeSubSection in Astm5442_17. The
        /// default value selects all of them, and the parameter is locked.
        /// </summary>
        private static Parameter ParamReportSectionsSelector()
        {
            return new Parameter
            {
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string>
                             {
                                 "CommonSettings",
                                 "CommonChromatograms",
                                 "Astm5307CalculationData",
                                 "DistillationFractionalCompositionByDistillatePercentage",
                                 "DistillationFractionalCompositionByDistillationTemperature",
                                 "DistillationCustomCompositionFractionsByTemperatureShort",
                                 "DistillationCompositionFractions",
                                 "DistillationCustomCompositionFractions",
                                 "DistillationGroupProfiles",
                                 "CommonRepeatability",
                                 "DistillationChartRepeatability"
                             },
                Action = ActionId.CommonReportSections,
                IsLock = true
            };
        }

        private static Parameter ParamReportKeys()
        {
            return new Parameter { Name = PassportKeys, Value = Astm5442Keys.Empty };
        }
    }
}
