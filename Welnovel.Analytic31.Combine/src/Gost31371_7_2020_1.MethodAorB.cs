/*
 * Builds two report subsections for calibration peaks that are not marked as method V. Peaks with
 * no method mark count as method A. One subsection lists each component's calibration equation.
 * The other tabulates per-chromatogram calibration factors, their spread, the normative and a
 * verdict. Both filter provider31371.AllCalibratedPeaks the same way, group by component name and
 * skip methane when it is computed by difference. The acceptability method also writes shared
 * state: it updates lists on provider31371, sets IsWarnExist and, in graduation runs, adds
 * components, warning lines and an error type to _result. Each returns null when no row would be
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        #region Calculation Functions for Method A or B

        /// <summary>
        /// Produces a two-column table of component name and equation text, followed by notes
        /// listing unidentified components and components whose equation could not be calculated.
        /// </summary>
        private static ReportSubSection CalcFunctionsMethodAorB(CombineData data,
            Gost31371DataProvider provider31371,
            CombineSettings settings)
        {
	        // The query is deferred, so Count() and the later GroupBy each re-run this filter.
	        var calibratedPeaks = provider31371.AllCalibratedPeaks.Where(p => 
		        p.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020_1Method", Gost31371Method.A) != Gost31371Method.V);
			if (calibratedPeaks.Count()<1) return null;

			var section = new ReportSubSection
			{
				Id = "GradEqAB",
				Name = Resources.Gost31371CalibrationFunctions,
				Style = TableStyle.NoHeader,
				Messages = new Cells(Resources.Gost31371CalibrationFunctionsNote),
				Table = new ReportTable(),
				Widths = new List<int> { 0, 0 }
			};

			section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
			section.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost31371CalibrationFunction);
		    // The configured rounding is coerced to exponential notation, so a setting such as
		    // "F4" becomes "E4". Without a setting the default is "E3".
		    string gradfuncFormat = CombineBase.GetValue(settings.Calculations, _calcName, @"CommonRounding", @"E3");
		    gradfuncFormat = gradfuncFormat.Replace("F", "E").Replace("G", "E");
			// The same setting stays fixed-point for tabular coefficients, falling back to "F3".
			string tabularFormat = CombineBase.GetValue(settings.Calculations, _calcName, @"CommonRounding", @"F3");
			var unidentified = new List<string>();
		    var outoftableList = new List<string>();
		    var currentChromId = data.Package.Chromatogram.Id;
		    // Decides whether the out-of-table lookup below matches peaks by NameOriginal or by
		    // Name.
		    var simpleGrouping = DataPreparation.IsSumByGroups;

			//For each specifyied component
            foreach (var group in calibratedPeaks.GroupBy(p => p.Name))
            {
				//if it's methane and it is calculated by difference -> we don't need to write anything
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName)) continue;
				// The first peak of the group stands for the whole component in this table.
				var peak = group.FirstOrDefault();
				if (peak == null) continue;

				if (peak.Identification == PeakIdentification.Unidentified)
                {
                    // Unidentified components get no row and are listed in a note after the table
                    // instead.
                    unidentified.Add(peak.Name);
					continue;
                }

				// The default equation uses the stored averaged factor, which is 0 when the extra
				// is absent.
				var calibrationFactor = peak.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor2", 0.0);
                var graduationEqMethodABOrV = $"X = ({calibrationFactor.Round(gradfuncFormat)}) * A / q";
                // The negated comparison is true for zero, negative and NaN concentrations alike.
                // In that case, or when a fake standard is flagged, the tabular form replaces the
                // linear equation.
                if (!(peak.ConcStandard.Value > 0) || CombineHelper.IsExtraExist(peak.Extras, "CommonFakeConcStandard"))
                {
                    // A stored original coefficient takes priority over formatting the peak's
                    // function.
                    if (CombineHelper.IsExtraExist(peak.Extras, "CommonOriginalK"))
                    {
                        var k = peak.Extras.GetExtraValue("CommonOriginalK", double.NaN);
                        graduationEqMethodABOrV = string.Format(Resources.Gost31371TabularCalibrationFunctionAndStandard,
                                k.Round(tabularFormat), peak.Standard);
					}
                    else
                    {
						// With no standard name or no tabular function there is nothing to print,
						// so the component gets no row at all.
						if (string.IsNullOrEmpty(peak.Standard) || (!(peak.Function is TabularCalibrationFunction))) continue;
                        graduationEqMethodABOrV = string.Format(Resources.Gost31371TabularCalibrationFunctionAndStandard,
                            peak.Function.FuncToString(tabularFormat), peak.Standard);
					}
                }

                // A zero factor on an out-of-table component overrides any text chosen above. The
                // text becomes the function of the matching peak in the current chromatogram, or
                // an empty string if none matches.
                if (Welnovel.Reference.Helpers.NumericExtension.IsZero(calibrationFactor, 1e-15) &&
                    CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020_1OutOfTable1"))
                {
                    var pwrapper = provider31371.AllPeaks
                        .FirstOrDefault(p => simpleGrouping
                            ? p.ChromId == currentChromId && p.NameOriginal == group.Key
                            : p.ChromId == currentChromId && p.Name == group.Key);
                    graduationEqMethodABOrV = pwrapper == null ? string.Empty : pwrapper.Function.FuncToString(gradfuncFormat);
                    outoftableList.Add(group.Key);
                }
                // The displayed text uses a comma as decimal separator, while ValueString keeps
                // the dot form.
                var cellGradEq = new Cell(graduationEqMethodABOrV.Replace('.',','), "R") {ValueString = graduationEqMethodABOrV};
                section.Table.Add(new Cells(new Cell(peak.Name, "R"), cellGradEq));
			}

		    // When every component was skipped, the unidentified and out-of-table notes are
		    // dropped with the section.
		    if (section.Table.Count < 1) return null;

            if (unidentified.Count > 0)
            {
                section.Messages.AddCellStringWithList(Resources.Gost31371_7_2020UndetectedInCalibration, unidentified, CellStyle.NoBorders);
            }

            if (outoftableList.Count > 0)
            {
                section.Messages.AddCellStringWithList(Resources.Gost31371E1EquationNotCalculated, outoftableList, CellStyle.NoBorders);
            }

            return section;
        }

        #endregion

        #region Calibration Factors Acceptability Calculation for Method A or B

        /// <summary>
        /// With conclusionOnly set, returns only verdict lists. Otherwise it returns the full
        /// factor table with numbered warnings. The shared-state updates happen in both cases.
        /// </summary>
        private static ReportSubSection CalibrationFactorsAcceptabilityMethodAorB(CombineData data,
            CombineSettings settings, List<Chromatogram.Model.Chromatogram> calibrationChromatograms,
            Gost31371DataProvider provider31371, bool conclusionOnly)
        {
            var calibratedPeaks = provider31371.AllCalibratedPeaks.Where(p =>
            p.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020_1Method", Gost31371Method.A) != Gost31371Method.V);

			if (calibratedPeaks.Count()<1) return null;

			var section = new ReportSubSection
			{
				Id = "GradCoefAB",
				Name = Resources.Gost31371CalibrationFactorsAcceptability,
				Messages = new Cells(),
				IsNumerableMessages = false
			};

			var table = new ReportTable();

			//для условий
            string valueFormat = CombineBase.GetValue(settings.Calculations, _calcName, @"CommonRounding", @"E3");
		    valueFormat = valueFormat.Replace("F", "E").Replace("G", "E");

            // Set only when a component has no normative range; it triggers the tolerance-range
            // warning.
            bool hasUnnormedZero = false;
		    // Set when any divergence exceeds its reference limit. In a graduation run this marks
		    // the result chromatogram as an error.
		    bool hasUnnormedMore5 = false;
		    var acceptable = new List<string>();
            var unnormedList = new List<string>();
            var unnormedMoreList = new List<string>();
            var outoftableList = new List<string>();
            var toleranceRangeList = new List<string>();
            var lessthan3PointsList = new List<string>();
            var forceMethodAList = new List<string>();
            
			foreach (var group in calibratedPeaks.GroupBy(p => p.Name))
            {
				//if it's methane and it is calculated by difference -> we don't need to write anything
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName)) continue;

                if (!group.Any()) continue;
				var peak = group.FirstOrDefault();
                if (peak == null) continue;

				// Out-of-table components are reported both as uncontrolled and as unnormed, and
				// get no table row.
				if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020_1OutOfTable1"))
                {
                    outoftableList.Add(group.Key);
                    unnormedList.Add(group.Key);
					continue;
                }

                // Only peaks with a positive averaged factor count as calibration points. A
                // component with one or two such points still gets a row but is listed in the
                // fewer-than-three warning.
                var calibratedChromatogramPeaks = group.Where(p =>
                p.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor2", 0.0) > 0).ToArray();
                if (calibratedChromatogramPeaks.Length < 1) continue;

                if (calibratedChromatogramPeaks.Length < 3)
                {
                    lessthan3PointsList.Add(group.Key);
                }

                // The averaged factor, norms and flags are read from this first qualifying peak
                // only.
                var grpPeak = calibratedChromatogramPeaks.FirstOrDefault();
                if (grpPeak == null) continue;

                if (grpPeak.Extras.GetExtraValue("Gost31371_7_2020_1InRangeMethodA", false))
                {
                    forceMethodAList.Add(group.Key);
                }

                if (CombineHelper.IsExtraExist(grpPeak.Extras, "Gost31371_7_2020_1InToleranceRange") && !toleranceRangeList.Contains(group.Key))
                {
                    toleranceRangeList.Add(group.Key);
                }

				var kAvg = grpPeak.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor2", 0.0);

                var maxK = calibratedChromatogramPeaks.Max(p => p.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor", 0.0));
                var minK = calibratedChromatogramPeaks.Min(p => p.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor", 0.0));
                // Relative spread in percent of the average. For example, maxK 1.05, minK 0.95 and
                // kAvg 1.0 give 100 * 0.10 / 1.0 = 10.
                var divergence = 100 * Math.Abs(maxK - minK) / kAvg;
                var rangeNorm = grpPeak.Extras.GetExtraValue("Gost31371_7_2020_1RangeNorm", double.NaN);
                var maxDivergence = grpPeak.Extras.GetExtraValue("Gost31371_7_2020_1RangeNormRef", double.NaN);
                // A missing reference limit is NaN, and a comparison with NaN is false, so it
                // never sets the flag.
                if (divergence > maxDivergence) hasUnnormedMore5 = true;
				// Acceptable when divergence is at most rangeNorm. The G2 argument is the number
				// format.
				var divCondition = CombineHelper.GetAcceptability(divergence, ConditionType.FirstLessOrEqual, rangeNorm, "G2");
                // A missing normative overrides whatever verdict was computed and adds the
                // component to both unnormed lists.
                if (double.IsNaN(rangeNorm))
                {
                    divCondition = Resources.CommonUnnormed + "*";
                    hasUnnormedZero = true;
                    unnormedList.Add(group.Key);
                    unnormedMoreList.Add(group.Key);
                }

                // Verdicts are recognised by comparing against the localized resource strings.
                if (divCondition == Resources.CommonAcceptable) acceptable.Add(group.Key);
                if (divCondition == Resources.CommonUnacceptable)
                {
                    // PeaksUnacceptable is deduplicated, but UnacceptableCalibrationFactorsAorB
                    // gets the name appended on every call.
                    if (!provider31371.PeaksUnacceptable.Contains(group.Key))
                        provider31371.PeaksUnacceptable.Add(group.Key);
                    provider31371.UnacceptableCalibrationFactorsAorB.Add(group.Key);
                }

				var pcondStyle = (divCondition == Resources.CommonUnacceptable) ? CellStyle.Warning : CellStyle.NoBorders;

                // Record of this component's factors for the graduation history, filled column by
                // column below.
                var forCalcName = new Gost31371ComponentForNatGasHistory
                {
                    Name = group.Key,
                    KAvg = kAvg,
                    Divergence = divergence,
                    MaxDivergence = maxDivergence
                };
				var cells = new Cells(group.Key);
				//For each chromatogram for defining divergence
                foreach (var chromatogram in calibrationChromatograms)
                {
                    // NaN stays when a chromatogram has no peak of this component, leaving a gap
                    // in its column. A found peak without the extra contributes 0.
                    var factor = double.NaN;

                    // Searches all filtered peaks, including those excluded from the min/max
                    // because their averaged factor is not positive.
                    var calibratedPeak = calibratedPeaks.FirstOrDefault(p => p.Name == group.Key && p.ChromId == (chromatogram).Id);
                    if (calibratedPeak != null)
                        factor = calibratedPeak.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor", 0.0);

                    cells.AddCell(factor, valueFormat);
					forCalcName.K.Add(factor);
				}

                cells.AddCell(kAvg, valueFormat);

				// The divergence cell is highlighted only when the verdict is unacceptable.
				cells.AddCell(divergence, pcondStyle, "G2");
                cells.AddCell(double.IsNaN(rangeNorm) ? new Cell("-", "R") : new Cell(rangeNorm, "G2"));
				cells.AddCell(divCondition, "R");
                table.Add(cells);
                // History records are kept only for graduation runs.
                if (_result.IsGraduation) _result.Components.Add(forCalcName);
			}

		    if (table.Count < 1) return null;

            #region Warnings

		    var resultChrom = _result.MainChromatogram;
            // Warning lines go to the result chromatogram only in graduation runs that have a main
            // chromatogram.
            var isGraduationCalculation = _result.IsGraduation && resultChrom != null;

            var warnings = new Cells();
            // hasUnnormedZero is set only by a missing normative, so this warning lists the
            // unnormed components.
            if (hasUnnormedZero)
            {
                warnings.AddCell(Resources.Gost31371E1SettedConcOutOfToleranceRange, "R");
                if (isGraduationCalculation)
                {
                    var warningMsg = string.Format(Resources.Gost31371E1SettedConcOutOfToleranceRangeForComponents,
                        string.Join(", ", unnormedMoreList.Distinct()));
                    resultChrom.Warnings.AppendLine(warningMsg);
                }
            }

		    if (lessthan3PointsList.Count > 0)
            {
                var warningMsg = string.Format(Resources.Gost31371E1CalibrationControlLevelsLess3,
                     string.Join(", ", lessthan3PointsList.Distinct()));
                warnings.AddCell(warningMsg, "R");
                // Only the fewer-than-three-points case raises the provider's warning flag.
                provider31371.IsWarnExist = true;
                if (isGraduationCalculation)
                {
                    resultChrom.Warnings.AppendLine(warningMsg);
                }
            }

            if (forceMethodAList.Count > 0)
            {
                var warnMsg = string.Format(Resources.Gost31371E1CalcMethodAForce, string.Join(", ", forceMethodAList.Distinct()));
                warnings.AddCell(warnMsg, "R");
                if (isGraduationCalculation)
                {
                    resultChrom.Warnings.AppendLine(warnMsg);
                }
            }

            if (outoftableList.Count > 0)
            {
                var warningMsg = string.Format(Resources.Gost31371E1UncontrolRange,
                     string.Join(", ", outoftableList.Distinct()));
                warnings.AddCell(warningMsg, "R");
                if (isGraduationCalculation)
                {
                    resultChrom.Warnings.AppendLine(warningMsg);
                }
            }
            if (toleranceRangeList.Count > 0)
            {
                var warningMsg = string.Format(Resources.Gost31371E1CalcNormByToleranceRange,
                     string.Join(", ", toleranceRangeList.Distinct()));
                warnings.AddCell(warningMsg, "R");
                if (isGraduationCalculation)
                {
                    resultChrom.Warnings.AppendLine(warningMsg);
                }
            }

            // The error type is set regardless of the verdicts shown in the table.
            if (hasUnnormedMore5 && isGraduationCalculation)
            {
                resultChrom.ErrorType = ResultErrorType.Error;
            }

            #endregion

            // Only chart
            if (conclusionOnly)
            {
                // In conclusion-only mode the warnings are not attached to the section, although
                // the result chromatogram has already received them. The unacceptable list comes
                // from the provider and may hold names added by earlier calls.
                if (acceptable.Any())
                {
                    section.Messages.AddCellStringWithList(Resources.Gost31371Acceptable, acceptable, CellStyle.NoBorders);
                }

                if (provider31371.UnacceptableCalibrationFactorsAorB.Any())
                {
                    section.Messages.AddCellStringWithList(Resources.Gost31371Unacceptable, provider31371.UnacceptableCalibrationFactorsAorB, CellStyle.NoBorders);
                }

                if (unnormedList.Any())
                {
                    section.Messages.AddCellStringWithList(Resources.Gost31371Unnormed, unnormedList, CellStyle.NoBorders);
                }
                return section;
            }

            // Full table
			section.Style = TableStyle.NoHeader;
			// The full layout replaces the initial message settings with the numbered warnings
			// built above.
			section.Table = table;
			section.AdditionalHeaders = new List<string>();
            section.Messages = warnings;
			section.Widths = new List<int> { 0 };
			section.IsNumerableMessages = true;

			section.AdditionalHeaders.Add(Resources.CommonComponent);
			// One factor header per chromatogram plus one for the average. This matches each row:
			// name, per-chromatogram factors, average, divergence, normative and verdict.
			section.AdditionalHeaders.AddRange(Enumerable.Repeat(Resources.Gost57975CalibrationFactor, calibrationChromatograms.Count + 1));
			section.AdditionalHeaders.Add(Resources.Gost57975CalibrationFactorRange);
            section.AdditionalHeaders.Add(Resources.Gost31371Normative);
            section.AdditionalHeaders.Add(Resources.CommonAcceptability);

			// Column keys and headers are the chromatograms' numbers prefixed with "#", taken in
			// the same order as the factor cells added per row.
			var chromatogramsNumbers = calibrationChromatograms.Select(c => $"#{c.Number}").ToArray();
			section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
			for (int i = 0; i < chromatogramsNumbers.Length; i++)
			{
				var num = chromatogramsNumbers[i];
				section.AddKeyAndSimpleHeader("K" + num, num);
				section.Widths.Add(0);
			}

			section.AddKeyAndSimpleHeader("Kavg", Resources.CommonAverage2);
            section.AddKeyAndSimpleHeader("CalibrationFactorRangeValue", Resources.Gost57975CalibrationFactorRange);
            section.AddKeyAndSimpleHeader("CalibrationFactorRangeNormative", Resources.Gost31371Normative);
            section.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

			// These four widths match the average, range, normative and acceptability columns that
			// follow the per-chromatogram widths.
			section.Widths.AddRange(new[] { 0, 80, 50, 0 });

			return section;
		}


        #endregion
    }
}
