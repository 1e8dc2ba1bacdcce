/*
 * Turns a calculation result into ordered report subsections. The config's CommonReportSections
 * text, split on newlines, lists section ids; each listed id gets its subsection built and stored
 * under that key, and the id CommonReportShowAll builds every section. The settings and
 * chromatogram sections need no result. The rest need a non-null result whose repeatability has no
 * exception messages; otherwise one error subsection takes their place at the front of the output.
 * Without show-all, the output follows the order of the ids in the config text. Both rounding
 * formats become "R" when ReportExt.IsNotRound is set, and the config's RoundFormat otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class Gost57851_3_2017_ReportBuilder
	{
		private DistillationBaseReportBuilder DistillationBaseReportBuilder { get; }
		private readonly string RoundMolarMass;
		private readonly string RoundValueFormat;
		private readonly bool IsExtendedMode;

		public Gost57851_3_2017_ReportBuilder(Gost57851_3_2017_Config config, bool isExtendedMode)
		{
			ReportConfig = config;

			RoundMolarMass = ReportExt.IsNotRound
				? "R" : config.RoundFormat;

			RoundValueFormat = ReportExt.IsNotRound
				? "R" : config.RoundFormat;

			DistillationBaseReportBuilder = new DistillationBaseReportBuilder(config);
			IsExtendedMode = isExtendedMode;
		}

		private Gost57851_3_2017_Config ReportConfig { get; }

		public IEnumerable<ReportSubSection> MakeReportSubSections(string calcName
			, CombineData data
			, CombineSettings commonSettings
			, Gost57851_3_2017_CalculationResult distillationResult)
		{
			return GetReportSubsections(calcName, data, commonSettings, distillationResult);
		}
		
		private List<ReportSubSection> GetReportSubsections(string calcName,
			CombineData data,
			CombineSettings commonSettings,
			Gost57851_3_2017_CalculationResult result)
		{
			// Each line is one section id, and the Contains checks below match it exactly and
			// case-sensitively.
			var sectionsId = ReportConfig.CommonReportSections
				.Split('\n');

			var showAllSections = sectionsId.Contains("CommonReportShowAll");
			
			var keyToSubSection = new Dictionary<string, List<ReportSubSection>>();
			var generalSubSections = new List<ReportSubSection>();

			if (showAllSections || sectionsId.Contains("CommonSettings"))
				keyToSubSection.Add("CommonSettings",
					new List<ReportSubSection> {CombineHelper.GetCalculationSettingsForReport(commonSettings, calcName, null)});

			// Warning messages are passed only when a result exists; a null result passes null.
			if (showAllSections || sectionsId.Contains("CommonChromatograms"))
				keyToSubSection.Add("CommonChromatograms",
					new List<ReportSubSection> {DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result?.WarningMessages)});

			// With a null result only the settings and chromatogram sections can appear.
			if (result != null)
			{
				var exceptions = GetExceptions(result.Repeatability);
				// When repeatability has exception messages, the error subsection goes straight
				// into the output ahead of all keyed sections, and none of the result-dependent
				// sections are built.
				if (exceptions != null)
				{
					generalSubSections.Add(exceptions);
				}
				else
				{
					if (showAllSections || sectionsId.Contains("DistillationReportSections_UnstableGasCondensateRepeatability"))
					{
						var errors = new Cells();
						if (ReportConfig.ResponseFactor == DistillationResponseFactor.Absolute)
						{
							var repeat = result.Repeatability;

							var sum = repeat.SumUnnormConcentrations;
							// Only absolute response factors are checked: an unnormalised sum outside
							// 85 to 115 adds an error cell to the repeatability section, while a
							// sum of exactly 85 or 115 passes.
							if (sum < 85 || sum > 115)
							{
								errors.Add(new Cell(
									string.Format(Resources.Distillation_Repeatability_AverageMassSumCheckMessage,
										sum.ToString(ReportConfig.RoundFormat),
										ReportConfig.CalibrationUnits == DistillationCalibrationUnits.Mass
											? Resources.CommonMass.ToLower()
											: Resources.Distillation_Repeatability_Molar, 15),
									CellStyle.Error, "R"));
							}
						}

						// The error cells are handed to ToReport alongside the repeatability
						// tables; they are empty when the sum check passes or the response factor
						// is not absolute. RoundFormat here is the config's own, not the "R"
						// override used elsewhere.
						var repeatabilitySubsection = result.Repeatability.ToReport(string.Empty,
							result.ShortName,
							new RepeatabilityReportConfig
							{
								CalculationType = ReportConfig.CalculationType,
								ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
								RoundFormat = ReportConfig.RoundFormat
							}, errors);

						keyToSubSection.Add("DistillationReportSections_UnstableGasCondensateRepeatability", repeatabilitySubsection.ToList());
					}

					if (showAllSections || sectionsId.Contains("DistillationReportSections_UnstableGasCondensateComposition"))
					{
						var subSection = GetCompositionSubSection(result.Composition, result.ShortName);
						var compositionContent = new List<ReportSubSection> { subSection };

						keyToSubSection.Add("DistillationReportSections_UnstableGasCondensateComposition", compositionContent);
					}

					var distillationCommonResult = result?.Repeatability?.DistillationCommonResult;
					// The peaks key is built from the short name and is not one of the configured
					// ids, so it joins them: when not all sections are shown, the extended-mode
					// table follows the chosen ones.
					if (IsExtendedMode && distillationCommonResult != null)
					{
						var tableSection = DistillationBaseReportBuilder.GetTableSectionOfPeaksInfo(distillationCommonResult, false);
						var peaksKey = $"{result.ShortName + ". " + Resources.DistillationPeaks}";
						keyToSubSection.Add(peaksKey, tableSection.ToList());
						sectionsId = sectionsId.Concat(new[] { peaksKey }).ToArray();
					}
					
					if (showAllSections || sectionsId.Contains("DistillationReportSections_UnstableGasCondensateDetailedComposition"))
					{
						var reportTable = new List<ReportSubSection>
						{
							GetCommonReportTable(result)
						};

						keyToSubSection.Add("DistillationReportSections_UnstableGasCondensateDetailedComposition", reportTable);
					}
				}
			}

			if (!showAllSections)
			{
				// For each id, in config order, GroupJoin finds its dictionary entry; ids without
				// a built section yield a default pair whose Value is null and are dropped. For
				// example, ids CommonChromatograms, Unknown, CommonSettings give the chromatogram
				// subsection, then the settings one. An id listed twice emits its subsections
				// twice.
				generalSubSections.AddRange(sectionsId.GroupJoin(keyToSubSection,
						DistillationCommonFunctions.IdentityFunction,
						kvp => kvp.Key,
						(sectionKey, kvps) => kvps.FirstOrDefault().Value)
					.Where(v => v != null)
					.SelectMany(DistillationCommonFunctions.IdentityFunction));
			}
			else
			{
				// Show-all emits every built section in the dictionary's enumeration order rather
				// than in any configured order.
				generalSubSections.AddRange(keyToSubSection.Values.SelectMany(DistillationCommonFunctions.IdentityFunction));
			}

			return generalSubSections;
		}

		/// <summary>
		/// Returns null when there are no messages, so the caller builds the normal sections;
		/// otherwise one subsection with id Ctrl holds each message as an error cell.
		/// </summary>
		private static ReportSubSection GetExceptions(IRepeatabilityResult result)
		{
			if (result.ExceptionMessages == null || !result.ExceptionMessages.Any())
				return null;

			var reportSubSection = new ReportSubSection {Id = "Ctrl"};
			foreach (var message in result.ExceptionMessages)
			{
				reportSubSection.Messages.AddCellError(message);
			}

			return reportSubSection;
		}

		/// <summary>
		/// Builds the composition table, titled by calculation type with the name appended after a
		/// space. The first column header is the component resource, a backslash, then the group or
		/// fraction resource. The second header row repeats the fractions-content title over both
		/// the molar and mass columns, and the table itself comes from ToReportTable using
		/// RoundValueFormat.
		/// </summary>
		private ReportSubSection GetCompositionSubSection(ICompositionResult composition, string name = null)
		{
			string sessionName;
			string resultColumnName;

			var componentHeaderStr = Resources.CommonComponent + "\\";

			if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
			{
				sessionName = Resources.Distillation_Composition_ComponentGroupComposition;
				resultColumnName = componentHeaderStr + Resources.CommonGroup;
			}
			else
			{
				sessionName = Resources.Distillation_Composition_ComponentFractionComposition;
				resultColumnName = componentHeaderStr + Resources.CommonFraction;
			}


			sessionName = $"{sessionName} {name}";

			return new ReportSubSection
			{
				Id = "GrComp",
				Name = sessionName,
				Style = TableStyle.SecondColAlignLeft,
				SimpleHeaders = new List<string>
				{
					resultColumnName,
					Resources.Distillation_Composition_MolecularMass,
					Resources.Distillation_Composition_Molar,
					Resources.Distillation_Composition_Mass
				},
				AdditionalHeaders = new List<string>
				{
					resultColumnName,
					Resources.Distillation_Composition_MolecularMass,
					Resources.Distillation_Composition_ContentOfFractions,
					Resources.Distillation_Composition_ContentOfFractions
				},
				Table = composition.ToReportTable(new CompositionReportConfig
				{
					ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
					NeedCPlusGroup = ReportConfig.NeedCPlusGroup,
					GroupIntoCPlusStartFrom = ReportConfig.GroupIntoCPlusStartFrom,
					ShowAbsoluteErrors = ReportConfig.ShowAbsoluteErrors,
					RoundFormat = RoundValueFormat
				}),
				XlsxNumericParseWithCkeck = true
			};
		}

		/// <summary>
		/// Builds a fourteen-column table: component, molar mass, then four columns each for
		/// degassing gas, degassed condensate and unstable gas condensate, as the second header row
		/// groups them. Fractions are rows, followed by a total row and a molar mass row.
		/// </summary>
		private ReportSubSection GetCommonReportTable(Gost57851_3_2017_CalculationResult result)
		{
			string resultHeaderStr;

			var componentHeaderStr = Resources.CommonComponent + "\\";

			if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
			{
				resultHeaderStr = Resources.Distillation_Composition_ComponentGroupComposition;
				componentHeaderStr += Resources.CommonGroup;
			}
			else
			{
				resultHeaderStr = Resources.Distillation_Composition_ComponentFractionComposition;
				componentHeaderStr += Resources.CommonFraction;
			}

			resultHeaderStr = Resources.Distillation_Composition_Detailed + " " + resultHeaderStr.ToLower() + " " + Resources.Distillation_Composition_UGC;

			var section = new ReportSubSection
			{
				Id = "GrCompDetail",
				Name = resultHeaderStr,
				Table = new ReportTable(),
				Style = TableStyle.SecondColAlignLeft,
				SimpleHeaders = new List<string>
				{
					componentHeaderStr,
					Resources.Distillation_Composition_MolecularMass,
					Resources.Distillation_Composition_Molar,
					Resources.Distillation_Composition_Mass,
					Resources.Distillation_Composition_MolCount,

					Resources.Distillation_Composition_ComponentMass,
					Resources.Distillation_Composition_Molar,
					Resources.Distillation_Composition_Mass,
					Resources.Distillation_Composition_MolCount,
					Resources.Distillation_Composition_ComponentMass,
					Resources.Distillation_Composition_MolCount,

					Resources.Distillation_Composition_ComponentMass,
					Resources.Distillation_Composition_Molar,
					Resources.Distillation_Composition_Mass
				},
				AdditionalHeaders = new List<string>
				{
					componentHeaderStr,
					Resources.Distillation_Composition_MolecularMass,
					Resources.Distillation_Composition_DegassingGas,
					Resources.Distillation_Composition_DegassingGas,
					Resources.Distillation_Composition_DegassingGas,
					Resources.Distillation_Composition_DegassingGas,

					Resources.Distillation_Composition_DegassedCondensate,
					Resources.Distillation_Composition_DegassedCondensate,
					Resources.Distillation_Composition_DegassedCondensate,
					Resources.Distillation_Composition_DegassedCondensate,

					Resources.Distillation_Composition_UnstableGasCondensate,
					Resources.Distillation_Composition_UnstableGasCondensate,
					Resources.Distillation_Composition_UnstableGasCondensate,
					Resources.Distillation_Composition_UnstableGasCondensate
				}
			};

			var table = section.Table;

			var xSum = 0d;
			var wSum = 0d;

			var mcSum = 0d;
			var massSum = 0d;

			IEnumerable<IFraction> fractions = result.Composition.Fractions;

			// With C+ grouping on, fractions that IsEnterToCPlusFraction places from
			// GroupIntoCPlusStartFrom onward are replaced by the single CPlusFraction, so the rows
			// and the totals use the C+ values instead of its members' values.
			if (ReportConfig.NeedCPlusGroup)
				fractions = fractions.Where(f => !f.IsEnterToCPlusFraction(ReportConfig.GroupIntoCPlusStartFrom))
					.Concat(new[] { result.Composition.CPlusFraction });

			// Rows are ordered by SortData with SortCTFComparer in the configured sorting mode,
			// after any C+ replacement.
			fractions = fractions.OrderBy(f => f.SortData, new SortCTFComparer(ReportConfig.ComponentFractionSortingMode));
			
			foreach (var fraction in fractions)
			{
				var x = fraction.Xmol;
				var w = fraction.Wmass;
				var moCount = fraction.MolCount;
				var mass = fraction.Mass;

				xSum += x;
				wSum += w;

				mcSum += moCount;
				massSum += mass;

				// In group mode, a fraction whose SortData marks it as a fraction gets the
				// fraction word as a prefix. In fraction mode, a name that TryParseCnName accepts
				// gets the group word as a prefix. Any other name is shown as it is.
				var fracName = ReportConfig.CalculationType == CompositionCalculationType.ByGroups ?
						fraction.SortData.IsFraction ?
								Resources.CommonFraction + " " + fraction.Name :
								fraction.Name :
						DistillationCommonFunctions.TryParseCnName(fraction.Name, out _, out _) ?
								Resources.CommonGroup + " " + fraction.Name :
								fraction.Name;

				// Each row writes zero into the four degassing-gas columns. The fraction's molar
				// share, mass share, mol count and mass fill the degassed-condensate columns; mol
				// count, mass, molar share and mass share fill the unstable-condensate ones. A NaN
				// molar mass is shown as 0.
				var row = new Cells(
					fracName,
					(double.IsNaN(fraction.MolarMass) ? 0d : fraction.MolarMass).ToString(RoundMolarMass),
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					x.ToString(RoundValueFormat),
					w.ToString(RoundValueFormat),
					moCount.ToString(RoundValueFormat),
					mass.ToString(RoundValueFormat),
					moCount.ToString(RoundValueFormat),
					mass.ToString(RoundValueFormat),
					x.ToString(RoundValueFormat),
					w.ToString(RoundValueFormat));

				table.Add(row);
			}

			// The total row keeps the same column layout with the running sums, zeros again under
			// degassing gas, and a bold first cell.
			table.Add(new Cells(
				new Cell(Resources.CommonTotal, CellStyle.Bold, "R"),
					string.Empty,
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					0d.ToString(RoundValueFormat),
					xSum.ToString(RoundValueFormat),
					wSum.ToString(RoundValueFormat),
					mcSum.ToString(RoundValueFormat),
					massSum.ToString(RoundValueFormat),
					mcSum.ToString(RoundValueFormat),
					massSum.ToString(RoundValueFormat),
					xSum.ToString(RoundValueFormat),
					wSum.ToString(RoundValueFormat)));

			// The mixture molar mass appears only in the 10th and 14th columns, the last columns
			// of the degassed-condensate and unstable-condensate groups, and an empty cell is
			// written there when it is null.
			table.Add(new Cells(
				Resources.Distillation_Composition_MolarMass_gmol,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					new Cell(string.Empty, "R"),
					string.Empty,
					string.Empty,
					string.Empty,
					result?.Composition?.MolarMass == null ?
							new Cell(string.Empty, "R") :
							new Cell(result.Composition.MolarMass, RoundValueFormat),
					string.Empty,
					string.Empty,
					string.Empty,
					result?.Composition?.MolarMass == null ?
							new Cell(string.Empty, "R") :
							new Cell(result.Composition.MolarMass, RoundValueFormat)));
			return section;
		}
	}
}
