/*
 * Supplies the setup for the ASTM 6352 distillation calculations. Astm6352Config adds a
 * normalisation detector id to what DistillationConfigBase reads from the combine settings.
 * DefaultParameters gives the parameter list that Astm6352_19 and Astm6352_24 both place in their
 * default CalculationSettings. The constructor looks the detector id up under
 * "DistillationNormDetector", the same name the default list registers, so the two must be changed
 * together.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
	#region Конфигурация для ASTM 6352
	/// <summary>
	/// Конфигурация для ASTM 6352
	/// </summary>
	public class Astm6352Config : DistillationConfigBase
	{
		#region Properties, indexers

		/// <summary>
		/// Идентификатор детектора, по которому будет вестись нормализация (если не нашли в обработке фракций).
		/// </summary>
		public string NormDetectorId { get; }

		#endregion

		#region Constructors, destructor

		/// <summary>
		/// The base constructor runs before this body, with the same settings, id and calcName.
		/// </summary>
		public Astm6352Config(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id,
			calcName)
		{
			// Reads "DistillationNormDetector" from the calculation parameters, or the resource
			// default when no value is found. Analysis chromatograms normalise on this detector,
			// and standards fall back to it.
			NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters,
				"DistillationNormDetector", Resources.DistillationNormDetectorDefault);
		}
		#endregion

		#region methods

		/// <summary>
		/// New default settings get the parameters in this order. The report-sections selector is
		/// built here; the other parameters come from the shared distillation helpers.
		/// </summary>
		internal static IEnumerable<Parameter> DefaultParameters() => new[]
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

		/// <summary>
		/// Builds the locked complex selector that picks which report subsections appear. It starts
		/// at "CommonReportShowAll", and each entry in Values is a key that the report code tests
		/// with IsIncludeSubSection, such as "CommonSettings" or "CommonRepeatability".
		/// </summary>
		private static Parameter ParamReportSectionsSelector()
		{
			// A new Parameter and a new Values list are created on every call, so two default
			// settings never share one instance.
			return new Parameter
			{
				Name = "CommonReportSections",
				Value = "CommonReportShowAll",
				Values = new List<string>
				{
					"CommonSettings",
					"CommonChromatograms",
					"DistillationReportSections_StandardControl",
					"DistillationVolatility",
					"DistillationFlashPoint",
					"DistillationChartDistOffPercent2Temperature",
					"DistillationChartTemperatureFromTime",
					"DistillationFractionalCompositionByDistillatePercentage",
					"DistillationFractionalCompositionByDistillationTemperature",
					"DistillationCustomCompositionFractionsByTemperatureShort",
					"DistillationCorrelationShortTitle",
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
				Action = ActionId.ComplexSelectorControl,
				IsLock = true
			};
		}
		#endregion
	}
	#endregion
}
