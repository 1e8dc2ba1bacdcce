/*
 * Builds the report for ASTM 6352-19 distillation from the selected chromatograms.
 * ComposeReportSection splits the package chromatograms into analysis runs and standard runs and
 * returns an empty section when neither exists. Otherwise it hands the work to CalculationRoutine
 * through DistillationCommonFunctions.DistillationHandleError as an object array.
 * CalculationRoutine computes one DistillationPackageResult per standard and per analysis
 * chromatogram with a shared DistillationBaseCalculator, then fills the section. Settings,
 * chromatogram info and standard control come first; result, repeatability and peak subsections
 * follow only when every analysis chromatogram was prepared without messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

namespace Welnovel.Analytic31.Combine.Calculations
{
	#region ASTM 6352-19 ИТК бензинов, дистилляция бензинов и нефтепродуктов
	/// <summary>
	/// Static-only entry point; Id and Version identify this calculation in its
	/// CalculationSettings.
	/// </summary>
	public class Astm6352_19
	{
		#region Public
		public const string Id = "Astm6352_19";
		public const int Version = 12;

		public static CalculationSettings DefaultSettings()
			=> new CalculationSettings
			{
				Id = Id,
				Version = Version,
				IsActive = true,
				IsEnabled = true,
				Parameters = new ObservableCollection<Parameter>(Astm6352Config.DefaultParameters())
			};

		/// <summary>
		/// Passes this class's Id, which ComposeReportSection uses for the section id, the
		/// component list and the reference lookup.
		/// </summary>
		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName) => ComposeReportSection(data, settings, Id, calcName);


		#endregion


		#region Private
		/// <summary>
		/// Повторяемости дистилляции
		/// </summary>
		private static readonly DistRepeatability[] Astm6352Repeatability = new[]
		{
			new DistRepeatability{Off = 0.5, K = 0, B = 8.1},
			new DistRepeatability{Off = 2, K = 0, B = 3.7},
			new DistRepeatability{Off = 5, K = 0, B = 2.3},
			new DistRepeatability{Off = 10, K = 0, B = 2.8},
			new DistRepeatability{Off = 20, K = 0, B = 2.7},
			new DistRepeatability{Off = 30, K = 0, B = 2.4},
			new DistRepeatability{Off = 40, K = 0, B = 2.6},
			new DistRepeatability{Off = 50, K = 0, B = 2.7},
			new DistRepeatability{Off = 60, K = 0, B = 2.4},
			new DistRepeatability{Off = 70, K = 0, B = 3},
			new DistRepeatability{Off = 80, K = 0, B = 3},
			new DistRepeatability{Off = 90, K = 0, B = 3.4},
			new DistRepeatability{Off = 95, K = 0, B = 4.7},
			new DistRepeatability{Off = 98, K = 0, B = 6.3},
			new DistRepeatability{Off = 99.5, K = 0, B = 13.9}
		};
		
		/// <summary>
		/// Public so that Astm6352_24 can produce the same report under its own id.
		/// </summary>
		public static ReportSection ComposeReportSection(CombineData data, CombineSettings settings, string id, string calcName)
		{
			var reportSection = new ReportSection
			{
				Id = id,
				Name = CombineHelper.GetName(calcName),
				IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, calcName),
				SubSections = new List<ReportSubSection>(),
				Messages = new Cells()
			};

			// Analysis runs are numbered chromatograms not tagged "SimDisStandard". The query is
			// deferred, so it is evaluated again each time it is enumerated here and in
			// CalculationRoutine.
			var analysisChromatograms = (from ch in data.Package.AllChromatograms
				where ch.Number != 0 && (ch.CalcType.Id == null || ch.CalcType.Id != "SimDisStandard")
				select ch);

            var    isAnalysisChromatogramsExist      = analysisChromatograms.Count() > 0;
			var standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, calcName,
				"DistillationStandardChromatograms");
			var    isStandardChromatogramsDefined = standardChromatograms.Count > 0;

			// Either group alone is enough to go on; with only standards present, standard control
			// is still reported.
			if (!(isAnalysisChromatogramsExist | isStandardChromatogramsDefined))
			{
				return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
			}

			// The array order must match the casts at the top of CalculationRoutine: data,
			// settings, analysis, standards, section, id, calcName.
			DistillationCommonFunctions.DistillationHandleError(reportSection,
				CalculationRoutine,
				new object[] { data, settings, analysisChromatograms, standardChromatograms, reportSection, id, calcName });
            
			CombineHelper.AddErrors2ReportSection(data, calcName, reportSection, false);
			return reportSection;
		}

		private static List<DistillationPackageResult> CalculationRoutine(
			object[] args
		) 
		{
			var data                         = (CombineData) args[0];
			var settings                     = (CombineSettings) args[1];
			var analysisChromatograms        = (IEnumerable<Welnovel.Chromatogram.Model.Chromatogram>) args[2];
			// Counted again from the same deferred query, so it agrees with the check in
			// ComposeReportSection.
			var isAnalysisChromatogramsExist = analysisChromatograms.Count() > 0;
			var standardChromatograms        = (IEnumerable<Welnovel.Chromatogram.Model.Chromatogram>) args[3];
			var reportSection                = (ReportSection) args[4];
			var id                           = (string) args[5];
			var calcName                     = (string) args[6];

            // One component list serves both the standard and the analysis runs through the single
            // calculator below.
            var commonComponentList = DistillationCommonFunctions.GetDistillationComponents(settings, id, calcName,
                20, 25);

            // Every component is switched to AbsoluteType.AbsDC before the calculator receives the
            // list.
            commonComponentList.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
			var	config                         = new Astm6352Config(settings, id, calcName);
			var	calculator                     = new DistillationBaseCalculator(commonComponentList, config);
			var standardCalculation            = new List<DistillationPackageResult>();
			var standardPreparationMessages    = new List<string>();
			foreach (var cr in standardChromatograms)
            {
                var number = cr.Number;
				// Starts from the configured detector; a non-empty "ChannelName" stored by this
				// chromatogram's fraction processing replaces it.
				var normDetectorId  = config.NormDetectorId;
				var fractionProcess = cr.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
				if (fractionProcess != null)
				{
					var normDetectorProcessed = fractionProcess.Extras
						.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";
					if (!string.IsNullOrEmpty(normDetectorProcessed))
					{
						normDetectorId = normDetectorProcessed;
					}
				}

				// Tries the chosen name first. If that fails, it takes the first integrable
				// channel when there is no fraction processing, and otherwise the configured
				// detector. Example: fraction processing names a channel this chromatogram lacks,
				// so the lookup falls back to config.NormDetectorId.
				var normChannel = CombineBase.FindChannel(cr.Channels, normDetectorId) ??
				                  (fractionProcess == null
					                  ? cr.Channels.FirstOrDefault(ch => ch.IsIntegrable)
					                  : CombineBase.FindChannel(cr.Channels, config.NormDetectorId));
				// A standard with no usable channel is skipped, and a message naming its number is
				// kept.
				if (normChannel == null)
				{
					var message =
						$"#{number} {Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}";
					standardPreparationMessages.Add(message);
					continue;
				}
				
				var distillationChannel     = new DistillationChannel(normChannel, number);
				var distillationPackage     = new DistillationPackage($"#{number}", distillationChannel);
				// Standards are calculated with 100 where analysis runs pass config.NormPercent,
				// and without custom temperature fractions.
				var standardChromCalcResult =
					calculator.CalculateDistillation(distillationPackage, false, 100, false,
                        out var messages);
				// Messages are kept even when a result comes back; a null result only drops this
				// standard.
				standardPreparationMessages.AddRange(messages);
				if (standardChromCalcResult == null) { continue; }
				standardCalculation.Add(standardChromCalcResult);
			}

			var fractionsResult           = new List<DistillationPackageResult>();
            var calculationPreparationMessages = new List<string>();
            foreach (var ch in analysisChromatograms)
			{
				// This empty list is replaced by the out argument of MakePackage.
				var localMessages                  = new List<string>();
				var distillationPackage = DistillationCommonFunctions.MakePackage(
					ch, config.NormDetectorId, out localMessages);
				calculationPreparationMessages.AddRange(localMessages);
				// The message check is on the accumulated list. Once any chromatogram has produced
				// a preparation message, this one and every later one is skipped.
				if (distillationPackage == null || calculationPreparationMessages.Count >= 1) { continue; }
                // Custom temperature fractions are requested only when the config defines at least
                // one.
                var commonResultFraction   =
                    calculator.CalculateDistillation(distillationPackage,
                        config.CustomTemperatureFractions.Count > 0,
                        config.NormPercent, false, out var messages);
                calculationPreparationMessages.AddRange(messages);
                // A result that comes with any message of its own is discarded.
                if (commonResultFraction == null || messages.Count >= 1) { continue; }
                fractionsResult.Add(commonResultFraction);
			}

			var reportBuilder = new DistillationBaseReportBuilder(config);

			if (reportBuilder.IsIncludeSubSection("CommonSettings"))
			{
				reportSection.AddSubSection(
					CombineHelper.GetCalculationSettingsForReport(settings, calcName, null));
			}

			// Always added, and it carries the preparation messages; the report shows them only
			// through this subsection.
			reportSection.AddSubSection(reportBuilder
				.GetAnalysisAndStandardChromatogramsInfo(analysisChromatograms, standardChromatograms,
					calculationPreparationMessages));


			// Built from the standard results even when that list is empty.
			if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
			{
				var commonResultBasic = new DistillationCommonResult(standardCalculation);
				var reference = CombineHelper.GetReference(settings.Calculations, id,
					calcName);
				reportBuilder.StandardControl(commonResultBasic, reference, config, standardPreparationMessages, false)
					.ForEach(s => reportSection.AddSubSection(s));
			}

			// With only standards present, the report ends after standard control with an error
			// note, and fractionsResult is empty here.
			if (!isAnalysisChromatogramsExist)
			{
				CombineBase.AddNote(data, NoteType.Error, $"{calcName}HasNotAnalysisChromatograms",
					Resources.Gost32918NoChromatogramsToCalculation, null);
				return fractionsResult;
			}
			
			// Any preparation message stops the result subsections. The returned list may still
			// hold results from chromatograms handled before the first message.
			if (calculationPreparationMessages.Count > 0)
			{
				return fractionsResult;
			}

			if (fractionsResult.Count < 1)
			{
				CombineBase.AddNote(data, NoteType.Error, $"{calcName}HasNotAnalysisData",
					Resources.DistillationErrorDataEmpty, null);
				return fractionsResult;
			}

			// Combines all successful analysis runs into one result that feeds every remaining
			// subsection.
			var commonResult = new DistillationCommonResult(fractionsResult);
			foreach (var reportBuilderSubSection in reportBuilder.MakeReportSubSections(commonResult, config,
				         CombineHelper.GetReference(settings.Calculations, id,
					         calcName)))
			{
				reportSection.AddSubSection(reportBuilderSubSection);
			}

			if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
			{
				// Uses the fixed table of fifteen Off points from 0.5 to 99.5. Every entry has K =
				// 0, so only B changes from point to point.
				reportSection.AddSubSection(
					reportBuilder.ReportOffsRepeatability(commonResult, config, Astm6352Repeatability, false));
			}

			if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
			{
				reportSection.AddSubSection(reportBuilder.ReportOffsDiagram(commonResult, config));
			}

			// Peak subsections are not gated by IsIncludeSubSection at this level.
			foreach (var reportBuilderSubSection in reportBuilder.PeaksInfo(commonResult, config))
			{
				reportSection.AddSubSection(reportBuilderSubSection);
			}

			// The report is filled as a side effect on reportSection; this list is the routine's
			// return value to DistillationHandleError.
			return fractionsResult;
		}
		#endregion
	}
	#endregion
}
