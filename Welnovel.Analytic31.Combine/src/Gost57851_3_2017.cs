/*
 * Runs the unstable gas condensate calculation and wraps its output in one report section.
 * GetReportSection returns early with an empty section when no chromatogram is selected. Otherwise
 * it builds a config, runs CalculateAction through
 * DistillationCommonFunctions.DistillationHandleError, and adds the report builder's subsections.
 * CalculateAction builds components and an expanded-uncertainty calculator from the reference;
 * CalculateComposition then runs repeatability first and composition after it. The static
 * _calcName is written by GetReportSection and read by CalculateAction, so the calculation must
 * run after it is set, and concurrent calls share it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class Gost57851_3_2017
	{
		public const string Id = "Gost57851_3_2017";
		public const int Version = 10;

		/// <summary>
		/// Name of the reference table searched for the relative uncertainty row; that row's second
		/// column holds the value.
		/// </summary>
		private const string Uncertainty = "Uncertainty";
		private const string AbsoluteUncertaintyMass = "Absolute Uncertainty mass, %";
		private const string AbsoluteUncertaintyMole = "Absolute Uncertainty mole, %";
		private const string RelativeUncertaintyMass = "Relative Uncertainty mass, %";
		private const string RelativeUncertaintyMole = "Relative Uncertainty mole, %";

		private static string _calcName;
		private static bool _isExtendedMode;

		public static CalculationSettings DefaultSettings()
		{
			return new CalculationSettings
			{
				Id = Id,
				Version = Version,
				IsActive = true,
				IsEnabled = true,
				Parameters = new ObservableCollection<Parameter>(Gost57851_3_2017_Config.DefaultParameters())
			};
		}

		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
		{
			_calcName = calcName;

			var section = new ReportSection
			{
				Id = Id,
				Name = CombineHelper.GetName(_calcName),
				IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
				SubSections = new List<ReportSubSection>()
			};

			// A chromatogram number of zero is taken as nothing selected: the section comes back
			// with only the not-selected message and no calculation runs.
			if (data.Package.Chromatogram.Number == 0)
			{
				return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
			}
			
			var config = new Gost57851_3_2017_Config(settings, Id, _calcName);
		
			// The array order (chromatogram list, config, settings) must match the casts at the
			// top of CalculateAction. A null result, such as from an empty chromatogram list or a
			// null composition, leaves the section without builder subsections.
			var result = DistillationCommonFunctions.DistillationHandleError<Gost57851_3_2017_CalculationResult>(section,
				CalculateAction, new object[]
				{
					data.Package.AllChromatograms.ToList(),
					config,
					settings
				});
			
			if (result == null)
				return section;

			var reportBuilder = new Gost57851_3_2017_ReportBuilder(config, _isExtendedMode);
			
			foreach (var subSection in reportBuilder.MakeReportSubSections(_calcName, data, settings, result))
			{
				section.AddSubSection(subSection);
			}

			return section;
		}

		private static Gost57851_3_2017_CalculationResult CalculateAction(object[] args)
		{
			var chromatograms = (List<Chromatogram.Model.Chromatogram>)args[0];
			var config = (Gost57851_3_2017_Config)args[1];
			var commonSettings = (CombineSettings)args[2];

			// An empty list gives a null package, which CalculateUgc turns into a null result.
			var package = chromatograms.Count() > 0 ? new RepeatabilityCompositionDistillationPackage(config.NormDetectorId, chromatograms) : null;
			var reference = CombineHelper.GetReference(commonSettings.Calculations, Id, _calcName);
			
			var components = reference.Components.Select(c => DistComponent.Create(c, 20d, 25d)).ToList();
			// Every component is switched to the AbsDC check before the uncertainty calculator and
			// the repeatability calculator receive the list.
			components.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
			
			var uncert = reference.GetTable(Uncertainty, null);
			var uncertStr = config.CalibrationUnits == DistillationCalibrationUnits.Mass ? RelativeUncertaintyMass : RelativeUncertaintyMole;
			// A missing table gives null and a missing row gives -1, and both lead to an
			// uncertainty of 0. Otherwise the row's column at index 1 is read with double.Parse,
			// which uses the current culture and throws on text that is not a number.
			var uncertRow = uncert?.Row(uncertStr) ?? -1;
			var lastRefUncert = uncertRow == -1 ? 0 : double.Parse(uncert[uncertRow][1]);

			var ugcUnc = new Gost57851_3_2017_UgcExpandedUncertaintyCalculator(components, config.ResponseFactor, config.CalibrationUnits, lastRefUncert);
			
			return CalculateUgc(package, config, components, ugcUnc);
		}

		private static Gost57851_3_2017_CalculationResult CalculateUgc(RepeatabilityCompositionDistillationPackage package, Gost57851_3_2017_Config config, ICollection<DistComponent> components, IExpandedUncertaintyCalculator expandedUncUgc)
		{
			if (package == null) return null;
			
			var result = CalculateComposition(package, config, components, expandedUncUgc);
			
			if (result == null)
				return null;
			
			result.Name = Resources.Distillation_Composition_UnstableGasCondensate;
			result.ShortName = Resources.Distillation_Composition_UGC;
			return result;
		}

		private static Gost57851_3_2017_CalculationResult CalculateComposition(
			RepeatabilityCompositionDistillationPackage dgPackage,
			Gost57851_3_2017_Config config,
			ICollection<DistComponent> components,
			IExpandedUncertaintyCalculator expandedUncertaintyCalculator
			)
		{
			var calculator = new RepeatabilityDistillationCalculator(components, expandedUncertaintyCalculator, config);
			var result = calculator.CalculateRepeatabilityDistillation(dgPackage, false, true, 0d);
			CompositionResult compositionResult = null;

			// Composition is calculated only when repeatability reported no exception messages;
			// otherwise the result still carries the repeatability, so the report builder can list
			// those messages.
			if (result.ExceptionMessages.Count == 0)
			{
				var fractions = result.AverageTables.GetFractions();
				var compositioCalculator = new CompositionCalculator(config, expandedUncertaintyCalculator);
				compositionResult = compositioCalculator.CalcComposition(fractions, false, dgPackage.DcMass, 0, false);
				// A null composition drops the whole result, repeatability included.
				if (compositionResult == null)
					return null;

				if (compositionResult.CPlusFraction != null)
				{
					calculator.DefineSortData(compositionResult.CPlusFraction);
				}
			}

			var compResult = new Gost57851_3_2017_CalculationResult
			{
				Repeatability = result,
				Composition = compositionResult
			};

			return compResult;
		}
	}
}
