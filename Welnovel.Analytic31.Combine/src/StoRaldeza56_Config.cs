/*
 * Configuration for the StoRaldeza56 distillation calculation. DefaultParameters lists the
 * parameters a new calculation starts with, mixing shared distillation parameters with the DG and
 * DC calibration, control-sample, concentration-type and diluent-gas parameters built here, whose
 * names are the public constants. The constructor then reads selected values back from
 * CalculationSettings.Parameters through GetValueOrDefault, each call passing its fallback as the
 * last argument, and pins several options to fixed values. Properties with fixed getters or
 * without setters keep the rest of the configuration constant for this method.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using System.Collections.Generic;

	using Welnovel.Analytic31.Combine.Base;
	using Welnovel.Analytic31.Combine.Properties;

	#endregion

	public class StoRaldeza56_Config : DistillationConfigBase, IRepeatabilityDistillationConfig
	{
		#region Const and static

		/// <summary>
		/// Keys for the sample concentration type and diluent gas on the DG and DC sides; each Dg
		/// and Dc pair differs only in that prefix.
		/// </summary>
		public const string DgSampleConcTypeKey = "StoRaldeza56DGSampleConcType";

		public const string DcSampleConcTypeKey = "StoRaldeza56DCSampleConcType";

		public const string DgDiluentGasKey = "StoRaldeza56DGDiluentGas";

		public const string DcDiluentGasKey = "StoRaldeza56DCDiluentGas";

		/// <summary>
		/// Names of the calibration and control-sample chromatogram selections; each backs a locked
		/// parameter with an empty default value.
		/// </summary>
		public const string DgCalibrationChromatograms = "StoRaldeza56DGCalibrationChromatograms";

		public const string DcCalibrationChromatograms = "StoRaldeza56DCCalibrationChromatograms";

		public const string DgControlSample = "StoRaldeza56DGControlSample";

		public const string DcControlSample = "StoRaldeza56DCControlSample";

		/// <summary>
		/// RS_ constants name report sections: the four calibration and stability-control ones
		/// carry the StoRaldeza56 prefix, the rest reuse shared Distillation section names, and all
		/// nine appear in ParamReportSectionsSelector.
		/// </summary>
		public const string RS_DG_Calibration = "StoRaldeza56DGCalibration";

		public const string RS_DC_Calibration = "StoRaldeza56DCCalibration";

		public const string RS_DG_StabilityControl = "StoRaldeza56DGStabilityControl";

		public const string RS_DC_StabilityControl = "StoRaldeza56DCStabilityControl";

		public const string RS_DG_HydrocarbonComposition = "DistillationReportSections_DGHydrocarbonComposition";

		public const string RS_DG_SulfurComposition = "DistillationReportSections_DGSulfurComposition";

		public const string RS_DC_SulfurComposition = "DistillationReportSections_DCSulfurComposition";

		public const string RS_UGC_SulfurComposition = "DistillationReportSections_UGCSulfurComposition";

		public const string RS_UGC_DetailedSulfurComposition = "DistillationReportSections_UGCDetailedSulfurComposition";

		/// <summary>
		/// Name of the passport-keys parameter; ParamReportKeys gives it the default
		/// StoRaldeza56Keys.Empty.
		/// </summary>
		public const string PassportKeys = "StoRaldeza56Keys";

		#region Static

		/// <summary>
		/// Builds a new array on each call, with the locally built parameters created fresh each
		/// time; the DG group precedes the DC group, and CalcType supplies the key the constructor
		/// later reads into IsCalcComposition.
		/// </summary>
		internal static IEnumerable<Parameter> DefaultParameters()
		{
			return new[]
			       	{
			       		DistillationDefaultParameters.ParamCommonReference(),
			       		CalcType(),
			       		CalibrationChromatogramDG(),
			       		ControlSampleDG(),
			       		SampleConcTypeDG(),
			       		DiluentGasDG(),
			       		CalibrationChromatogramDC(),
			       		ControlSampleDC(),
			       		SampleConcTypeDC(),
			       		DiluentGasDC(),
			       		DistillationDefaultParameters.ParamCalculateCompositionAndDensityDG(),
			       		DistillationDefaultParameters.ParamChannelsForHydrocarbonComposition(),
			       		DistillationDefaultParameters.ParamCalculateGasFactor(),
			       		DistillationDefaultParameters.ParamGasFactor(),
			       		DistillationDefaultParameters.ParamDgVolume(),
			       		DistillationDefaultParameters.ParamComponentFractionSortingMode(),
			       		DistillationDefaultParameters.ParamRoundFormat(),
			       		DistillationDefaultParameters.ParamShowError(),
			       		ParamReportSectionsSelector(),
			       		DistillationDefaultParameters.ParamCommonNewPdfPage(),
			       		ParamReportKeys()
			       	};
		}

		/// <summary>
		/// Its name, "CompositionOrCalibration", is the key the constructor compares against
		/// Composition, so this default makes IsCalcComposition true.
		/// </summary>
		private static Parameter CalcType()
		{
			return new Parameter { Name = "CompositionOrCalibration", Value = CompositionOrCalibration.Composition };
		}

		/// <summary>
		/// Locked parameter with an empty value and the ChromatogramGroup2 action; the DG and DC
		/// calibration and control-sample builders differ only in Name.
		/// </summary>
		private static Parameter CalibrationChromatogramDG()
		{
			return new Parameter
			       	{
			       		Name = DgCalibrationChromatograms,
			       		Value = "",
			       		Action = ActionId.ChromatogramGroup2,
			       		IsLock = true
			       	};
		}

		private static Parameter ControlSampleDG()
		{
			return new Parameter
			       	{
			       		Name = DgControlSample,
			       		Value = "",
			       		Action = ActionId.ChromatogramGroup2,
			       		IsLock = true
			       	};
		}

		/// <summary>
		/// Both DG and DC start with Gost32918Conc.Mgm3 as the concentration type, reusing the
		/// Gost32918 enums rather than ones from this file.
		/// </summary>
		private static Parameter SampleConcTypeDG()
		{
			return new Parameter
			       	{
			       		Name = DgSampleConcTypeKey,
			       		Value = Gost32918Conc.Mgm3
			       	};
		}

		/// <summary>
		/// Nitrogen is the default diluent gas on both the DG and DC sides.
		/// </summary>
		private static Parameter DiluentGasDG()
		{
			return new Parameter
			       	{
			       		Name = DgDiluentGasKey,
			       		Value = Gost32918DiluentGas.Nitrogen
			       	};
		}

		private static Parameter CalibrationChromatogramDC()
		{
			return new Parameter
			       	{
			       		Name = DcCalibrationChromatograms,
			       		Value = "",
			       		Action = ActionId.ChromatogramGroup2,
			       		IsLock = true
			       	};
		}

		private static Parameter ControlSampleDC()
		{
			return new Parameter
			       	{
			       		Name = DcControlSample,
			       		Value = "",
			       		Action = ActionId.ChromatogramGroup2,
			       		IsLock = true
			       	};
		}

		private static Parameter SampleConcTypeDC()
		{
			return new Parameter
			       	{
			       		Name = DcSampleConcTypeKey,
			       		Value = Gost32918Conc.Mgm3
			       	};
		}

		private static Parameter DiluentGasDC()
		{
			return new Parameter
			       	{
			       		Name = DcDiluentGasKey,
			       		Value = Gost32918DiluentGas.Nitrogen
			       	};
		}

		/// <summary>
		/// Locked selector defaulting to "CommonReportShowAll"; Values offers the section keys,
		/// mixing shared literal names such as "CommonSettings" and "CommonChromatograms" with the
		/// RS_ constants.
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
			       		         		RS_DG_StabilityControl,
			       		         		RS_DG_Calibration,
			       		         		RS_DC_StabilityControl,
			       		         		RS_DC_Calibration,
			       		         		"CommonChromatograms",
			       		         		"DistillationReportSections_GasFactorCalculation",
			       		         		"DistillationReportSections_DegassingGasRepeatability",
			       		         		RS_DG_HydrocarbonComposition,
			       		         		RS_DG_SulfurComposition,
			       		         		"DistillationReportSections_DegassedCondensateRepeatability",
			       		         		RS_DC_SulfurComposition,
			       		         		RS_UGC_SulfurComposition,
			       		         		RS_UGC_DetailedSulfurComposition
			       		         	},
			       		Action = ActionId.ReportSelector,
			       		IsLock = true
			       	};
		}

		private static Parameter ParamReportKeys()
		{
			return new Parameter
			       	{
			       		Name = PassportKeys,
			       		Value = StoRaldeza56Keys.Empty
			       	};
		}

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// The base constructor runs before this body, which then reads from
		/// CalculationSettings.Parameters; the parameter names used below must match those produced
		/// for the defaults.
		/// </summary>
		public StoRaldeza56_Config(CombineSettings combineSettings, string id, string calcName)
			: base(combineSettings, id, calcName)
		{
			IsUseNameAsGroup = true;
			ResponseFactor = DistillationResponseFactor.Absolute;
			CalibrationUnits = DistillationCalibrationUnits.Molar;
			// DgNormDetectorId is emptied here and CheckNormChannel is set false further down;
			// neither has a public setter, so both stay fixed after construction.
			DgNormDetectorId = "";

			CalculateCompositionAndDensity =
				DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters,
				                                                "DistillationCalculateCompositionAndDensity", false);
			// Channels are read only when CalculateCompositionAndDensity is true; otherwise the
			// empty string makes IsNeedHydrocarbonComposition false even if channels were stored.
			ChannelsForHydrocarbonComposition = CalculateCompositionAndDensity
			                                    	? DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters,
			                                    	                                                  "DistillationChannelsForHydrocarbonComposition",
			                                    	                                                  "")
			                                    	: "";
			CalculateGdGasFactor =
				DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationCalculateGasFactor",
				                                                false);
			// The stored gas factor, 0.2 when absent, fills both GdGasFactor and the initial
			// GasFactor.
			GdGasFactor =
				DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGasFactor", 0.2);
			GasFactor = GdGasFactor;
			// UgcVolume likewise starts from the stored DG volume, 0 when absent, with
			// UgcVolumeSettings keeping the setting itself.
			UgcVolumeSettings =
				DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationDgVolume", 0d);
			UgcVolume = UgcVolumeSettings;
            // Absolute errors are shown unless the stored flag is false.
            ShowAbsoluteErrors = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Distillation_Composition_ShowAbsoluteErrors", true);
			CalculateK1 = DistillationCalculationType.ByGroups;
			CalculateMr = DistillationCalculationType.ByGroups;
			CheckNormChannel = false;
			// True only when the stored mode equals Composition; CalibrationAcceptability makes it
			// false, and a missing parameter falls back to Composition.
			IsCalcComposition =
				DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "CompositionOrCalibration",
				                                                CompositionOrCalibration.Composition) ==
				CompositionOrCalibration.Composition;

		}

		#endregion

		#region Properties

		public string DgNormDetectorId { get; private set; }

		/// <summary>
		/// Always ByGroups, independent of any stored setting.
		/// </summary>
		public CompositionCalculationType CalculationType
		{
			get
			{
				return CompositionCalculationType.ByGroups;
			}
		}

		public bool CalculateCompositionAndDensity { get; }

		public bool IsNeedHydrocarbonComposition
		{
			get
			{
				return !string.IsNullOrEmpty(ChannelsForHydrocarbonComposition);
			}
		}

		public string ChannelsForHydrocarbonComposition { get; private set; }

		public bool CalculateGdGasFactor { get; }

		public double GdGasFactor { get; }

		public double GasFactor { get; private set; }

		public double UgcVolumeSettings { get; }

		public double UgcVolume { get; private set; }

		/// <summary>
		/// Fixed temperatures, 25 for combustion and 20 for metering; no parameter overrides them.
		/// </summary>
		public double CombustionTemperature
		{
			get
			{
				return 25;
			}
		}

		public double MeteringTemperature
		{
			get
			{
				return 20;
			}
		}

		public bool NeedCPlusGroup { get; private set; }

		/// <summary>
		/// The UGC C-plus group start is always 36, while UgcNeedCPlusGroup is always false.
		/// </summary>
		public int UgcCPlusGroupStartingFrom
		{
			get
			{
				return 36;
			}
		}

		public bool UgcNeedCPlusGroup
		{
			get
			{
				return false;
			}
		}

		public bool ShowAbsoluteErrors { get; }

		public bool CheckNormChannel { get; private set; }

		public bool IsCalcComposition { get; }

		#endregion
	}
}
