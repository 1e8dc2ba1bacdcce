/*
 * Builds the Astm5307 calculation configuration. The constructor reads the normalization detector,
 * search window and special-bound settings from the calculation parameters, passing a default
 * value for each key, and exposes them as read-only properties. DefaultParameters returns the full
 * set of parameter descriptors for this calculation. Most of them come from the shared
 * DistillationDefaultParameters helpers, and two are built locally: a locked report-section
 * selector and a report-keys entry. The normalization detector key read in the constructor is the
 * same string handed to its descriptor.
 */
using System.Collections.Generic;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;

namespace Welnovel.Analytic31.Combine.Calculations
{
  internal class Astm5307Config : DistillationConfigBase
  {
    /// <summary>
    /// Used as the parameter name of the report-keys entry in ParamReportKeys, so code that looks
    /// that entry up by name can refer to this constant instead of repeating the string.
    /// </summary>
    public const string PassportKeys = "Astm5307Keys";

    /// <summary>
    /// Each setting is resolved once here, so the properties keep the same values for the lifetime
    /// of the config. The last argument of every GetValueOrDefault call is the default supplied for
    /// that key; for example, the search window gets 5.
    /// </summary>
    public Astm5307Config(CombineSettings combineSettings, string id, string calcName)
      : base(combineSettings, id, calcName)
    {
      // The key matches the one passed to ParamNormalizationDetectorId in DefaultParameters, which
      // keeps the stored setting and its descriptor aligned. The default comes from the resource
      // strings.
      NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationNormDetector",
        Resources.DistillationNormDetectorDefault);

      SearchWindow = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationSearchWindow", 5);

      // The flag and both bounds are read independently of each other. With the defaults shown,
      // the flag is false and both bounds are 0.0.
      UseSpecialBounds = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Astm5307UseSpecialBounds",
        false);

      SpecialBoundLower = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Astm5307SpecialBoundLower",
        0.0);

      SpecialBoundUpper = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Astm5307SpecialBoundUpper",
        0.0);
    }

    public string NormDetectorId { get; }

    public double SearchWindow { get; }

    public bool UseSpecialBounds { get; }

    public double SpecialBoundLower { get; }

    public double SpecialBoundUpper { get; }

    /// <summary>
    /// A new array of descriptors is built on each call, so callers can change what they receive
    /// without touching later results.
    /// </summary>
    internal static IEnumerable<Parameter> DefaultParameters()
    {
      return new[]
      {
        DistillationDefaultParameters.ParamCommonReference(),
        DistillationDefaultParameters.ParamNormalizationDetectorId("DistillationNormDetector"),
        DistillationDefaultParameters.ParamNormPercent(),
        DistillationDefaultParameters.ParamQfWindowBegin(),
        DistillationDefaultParameters.ParamQfWindowEnd(),
        DistillationDefaultParameters.ParamQfCoefficient(),
        DistillationDefaultParameters.ParamStandardChromatograms(),
        DistillationDefaultParameters.ParamSearchWindow(),
        DistillationDefaultParameters.ParamUseSpecialBounds(),
        DistillationDefaultParameters.ParamSpecialBoundLower(),
        DistillationDefaultParameters.ParamSpecialBoundUpper(),
        DistillationDefaultParameters.ParamBoilingTemperatureStep(),
        DistillationDefaultParameters.ParamFractionsFromXlsx(),
        DistillationDefaultParameters.ParamDistillationStepOffPercent(),
        DistillationDefaultParameters.ParamTemperatureStep(),
        DistillationDefaultParameters.ParamPointsFromXlsx(),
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
        DistillationDefaultParameters.ParamCommonNewPdfPage(),
        ParamReportKeys()
      };
    }

    /// <summary>
    /// Describes the report-section chooser. Values holds the selectable section names, the initial
    /// Value is CommonReportShowAll, and IsLock is set on the descriptor.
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
          "DistillationReportSections_StandardControl",
          "DistillationChartDistOffPercent2Temperature",
          "DistillationChartTemperatureFromTime",
          "DistillationFractionalCompositionByDistillatePercentage",
          "DistillationFractionalCompositionByDistillationTemperature",
          "DistillationCustomCompositionFractionsByTemperatureShort",
          "DistillationCompositionFractions",
          "DistillationCustomCompositionFractions",
          "DistillationCompositionComponentsFractions",
          "DistillationCompositionGroup",
          "DistillationCompositionComponents",
          "DistillationGroupProfiles",
          "DistillationDistillateByComponent",
          "CommonRepeatability",
          "DistillationChartRepeatability",
          "DistillationPeaks",
          "DistillationReportSlices"
        },
        Action = ActionId.CommonSectionsSelector,
        IsLock = true
      };
    }

    /// <summary>
    /// Creates the report-keys entry under the PassportKeys name, with Astm5307Keys.Empty as its
    /// starting value.
    /// </summary>
    private static Parameter ParamReportKeys()
    {
      return new Parameter
      {
        Name = PassportKeys,
        Value = Astm5307Keys.Empty
      };
    }
  }
}
