/*
 * Builds three report tables for this partial calculation class: measured concentrations checked
 * against calibration standard values, measured values checked against passport values, and a
 * summary of composition by fraction. Each method filters the supplied peak wrappers, computes
 * values and acceptability verdicts for each row, and appends the rows to a new ReportSubSection.
 * It then adds messages that list components lacking reference data or lying outside tabulated
 * ranges. The methods share no mutable state. They read class-level members such as _calcName,
 * StandardDeviationRange, OutOfTable3, RangeOutOfTable3, Vm and Id, and take their rounding format
 * from the calculation settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost57975_1_2017
    {
        #region Private section build methods

        /// <summary>
        /// Gives one row per peak of the current chromatogram that has a calibrated standard
        /// concentration. The row holds the measured Conc2, the standard value, a min/max range
        /// built around the measured value, and whether the standard value falls inside that range.
        /// </summary>
        private static ReportSubSection ComplianceCalibrationAndAnalysis(CombineData data,
          CombineSettings settings,
          List<PeakWrapper> allPeaks,
          List<PeakWrapper> allIndividualPeaks,
          List<PeakWrapper> allCalibratedPeaks)
        {
            var section = new ReportSubSection
            {
                Id = "GradCtrlSample",
                Name = Properties.Resources.Gost57975СomplianceCalibrationAndAnalysis,
                Style = TableStyle.ReportTable,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };

            // The molar-percent header and the range header are each added twice so that both
            // columns under them share one top-level caption in the two-row header.
            var headerMol = CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent);
            section.AdditionalHeaders.Add(Properties.Resources.CommonComponent);
            section.AdditionalHeaders.Add(headerMol);
            section.AdditionalHeaders.Add(headerMol);
            section.AdditionalHeaders.Add(Properties.Resources.Gost57975StandardRange);
            section.AdditionalHeaders.Add(Properties.Resources.Gost57975StandardRange);
            section.AdditionalHeaders.Add(Properties.Resources.CommonAcceptability);
            section.SimpleHeaders.Add(Properties.Resources.CommonComponent);
            section.SimpleHeaders.Add(Properties.Resources.CommonSample);
            section.SimpleHeaders.Add(Properties.Resources.Gost57975Standard);
            section.SimpleHeaders.Add(Properties.Resources.CommonMin);
            section.SimpleHeaders.Add(Properties.Resources.CommonMax);
            section.SimpleHeaders.Add(Properties.Resources.CommonAcceptability);

            string format = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            var outOfRangePeaks = new List<string>();

            // Set when any row ends up without a single standard value, which triggers the note
            // about group components with several levels.
            bool isExistStandardUncertainty = false;
            var currentChromId = data.Package.Chromatogram.Id;

            // Deferred query; it is re-evaluated for every peak in the loop below.
            var indivOrGroupsPeaks = allIndividualPeaks.Where(p => p.ChromId == currentChromId);

            foreach (var peak in allPeaks)
            {
                // Peaks from other chromatograms, or peaks without a measured Conc2, produce no
                // row.
                if (peak.ChromId != currentChromId || double.IsNaN(peak.Conc2.Value))
                    continue;
                double concByExpStandard = peak.Conc2.Value;

                //Находим имена входящих индивидуальных или групп пиков для текущего
                var individualNames = indivOrGroupsPeaks.Where(p => (string.IsNullOrEmpty(peak.Name) ? string.IsNullOrEmpty(p.Group) : (p.Group == peak.Name)) && p.Conc.Value > 0)
                                                        .Select(p => p.Name)
                                                        .Distinct();
                // Stays NaN unless exactly one member component of the peak supplies a calibrated
                // standard concentration.
                double concStandard = double.NaN;
                double uzGSO = double.NaN;

                // Records whether an earlier member name already supplied a standard value.
                bool isSomeConc = false;

                foreach (string individualName in individualNames)
                {
                    //Выбираем проградуированные пики с заданной концентрацией
                    var selected = allCalibratedPeaks.Where(p => p.Name == individualName && p.ConcStandard != null && p.ConcStandard.Value > 0);

                    //Если таких пиков больше 1, то группируем и выбираем приблизительно по концентрации
                    if (selected.Count() < 1)
                        continue;
                    // Calibrated peaks sharing the same ConcStandard value fall into one group, so
                    // each distinct standard level is considered once.
                    var listGr = selected.GroupBy(p => p.ConcStandard.Value);

                    if (!listGr.Any())
                        continue;

                    // A second member name with calibrated data makes the standard ambiguous, so
                    // both values are reset to NaN and the search stops. The row is still written
                    // and is marked with an asterisk.
                    if (isSomeConc)
                    {
                        concStandard = double.NaN;
                        uzGSO = double.NaN;
                        break;
                    }

                    // Picks the standard level closest to the measured value. For example, with
                    // levels 1.0 and 5.0 and a measured 4.2, the distances are 3.2 and 0.8, so 5.0
                    // is chosen.
                    var minAbs = listGr.Min(l => Math.Abs(peak.Conc2.Value - l.Key));

                    var oneMin = listGr.FirstOrDefault(l => Math.Abs(peak.Conc2.Value - l.Key) == minAbs);
                    if (oneMin == null)
                        continue;

                    concStandard = oneMin.Key;
                    // The delta of the first calibrated peak at the chosen level becomes the
                    // standard's uncertainty, and is NaN if that peak has none.
                    uzGSO = selected.FirstOrDefault(p => p.ConcStandard.Value.IsEqual(concStandard))?.ConcStandard.Delta ?? double.NaN;
                    isSomeConc = true;
                }


                // Peaks without any calibrated member get no row at all.
                if (isSomeConc)
                {
                    // The range lookup excludes Min and includes Max, so a value equal to a
                    // range's Min belongs to the range below it.
                    UncertaintyData concRange =
                        StandardDeviationRange.FirstOrDefault(r => concByExpStandard > r.Min && concByExpStandard <= r.Max);

                    double min = double.NaN;
                    double max = double.NaN;

                    if (concRange != null)
                    {
                        // The relative deviation is linear in the measured value. With Uk 0.01, Ub
                        // 0.02 and a measured value of 10, the deviation is 0.12, giving min
                        // 10/1.12 ≈ 8.93 and max 10·1.12 = 11.2.
                        var standardDeviation = concRange.Uk * concByExpStandard + concRange.Ub;
                        min = concByExpStandard / (1 + standardDeviation);
                        max = concByExpStandard * (1 + standardDeviation);
                    }
                    else
                    {
                        outOfRangePeaks.Add(peak.Name);
                    }

                    // Above 99.7 the range is replaced by a fixed one running from value/1.03 up
                    // to 100. For 99.9 that gives min ≈ 96.99. The name is still listed as out of
                    // range if no table row matched.
                    if (concByExpStandard > 99.7) // Так как СО FID поэтому для расчета диапазона ГСО не используется масс доли примесей, а только проверка наличия компонента.
                    {
                        min = concByExpStandard / 1.03;
                        max = 100;
                    }

                    var rounded = new Gost57975GSOValueRounded(concStandard, uzGSO);
                    var cellGsoValue = new Cell(concStandard, "R") { ValueString = rounded.ConcString };
                    // The verdict is Acceptable with an asterisk when the standard is ambiguous
                    // and plain Acceptable when no range exists. Otherwise the standard value must
                    // lie within [min, max], both ends inclusive.
                    string acceptability = (double.IsNaN(concStandard)) ? (Properties.Resources.CommonAcceptable + "*") : (double.IsNaN(min) || double.IsNaN(max)) ? Properties.Resources.CommonAcceptable : CombineHelper.GetAcceptability((concStandard >= min) && (concStandard <= max));

                    section.Table.Add(new Cells(new Cell(peak.Name, "R"),
                                   new Cell(concByExpStandard, format),
                                   cellGsoValue,
                                   double.IsNaN(min) ? new Cell("-", CellStyle.FormulaError, "R") : new Cell(min, format),
                                   double.IsNaN(max) ? new Cell("-", CellStyle.FormulaError, "R") : new Cell(max, format),
                                   new Cell(acceptability, "R")));

                    // Only an ambiguous standard adds the note below; a missing range is reported
                    // separately through outOfRangePeaks.
                    if (double.IsNaN(concStandard))
                    {
                        isExistStandardUncertainty = true;
                    }
                }
            }

            if (isExistStandardUncertainty)
            {
                section.Messages.AddCell(Properties.Resources.Gost57975GroupComponentWithSomeLevels, "R");
            }

            if (outOfRangePeaks.Count > 0)
            {
                section.Messages.AddCellStringWithList(Properties.Resources.Gost57975ConcOutOfRange, outOfRangePeaks);
            }

            return section;
        }

        /// <summary>
        /// Compares each measured concentration with its certified value and accepts it when the
        /// absolute difference does not exceed the measurement's own uncertainty. It returns null,
        /// and so no section, when no peak has a positive certified concentration.
        /// </summary>
        private static ReportSubSection AccuracyControl(CombineData data,
          CombineSettings settings,
          List<PeakWrapper> allPeaks,
          List<PeakWrapper> allIndividualPeaks)
        {
            // A NaN ConcStandard.Value fails the "> 0" test, so peaks with NaN values count as
            // having no certified concentration.
            if (allPeaks.All(p => !(p.ConcStandard.Value > 0)))
                return null;

            string headerMol = CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent);
            ReportSubSection section = new ReportSubSection
            {
                Id = "Ctrl",
                Name = Properties.Resources.Gost57975AccuracyControl,
                Style = TableStyle.ReportTable,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int>() { 0 },
                Table = new ReportTable()
            };

            section.AdditionalHeaders.Add(Properties.Resources.CommonComponent);
            section.AdditionalHeaders.Add(headerMol);
            section.AdditionalHeaders.Add(headerMol);
            section.AdditionalHeaders.Add(Properties.Resources.Gost57975RangeMol);
            section.AdditionalHeaders.Add(Properties.Resources.Gost57975RangeMol);
            section.AdditionalHeaders.Add(Properties.Resources.CommonAcceptability);

            section.SimpleHeaders.Add(Properties.Resources.CommonComponent);
            section.SimpleHeaders.Add(Properties.Resources.CommonMeasuredValue);
            section.SimpleHeaders.Add(Properties.Resources.CommonPassportValue);
            section.SimpleHeaders.Add(Properties.Resources.CommonValue);
            section.SimpleHeaders.Add(Properties.Resources.CommonNormative);
            section.SimpleHeaders.Add(Properties.Resources.CommonAcceptability);

            List<string> outOfRangePeaks = new List<string>();
            List<string> noUncertDataOutOfRangePeaks = new List<string>();

            // When the report is unrounded, the difference and uncertainty columns use raw "R"
            // formatting; otherwise they show two significant digits.
            bool report = ReportExt.IsNotRound;
            string format = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            string format_2 = report ? "R" : "G2";
            var currentChromId = data.Package.Chromatogram.Id;
            var indivOrGroupsPeaks = allIndividualPeaks.Where(p => p.ChromId == currentChromId);

            foreach (var peak in allPeaks)
            {
                // Only positive measured concentrations in the current chromatogram are checked.
                if (peak.ChromId != currentChromId || double.IsNaN(peak.Conc2.Value) || peak.Conc2.Value <= 0)
                    continue;
                // The measured value is normally shown with its uncertainty. Without a delta, the
                // text is replaced by the value rounded with the calculation's format.
                DeltaValueRounded conc = new DeltaValueRounded(peak.Conc2.Value, peak.Conc2.Delta);
                if (double.IsNaN(peak.Conc2.Delta))
                {
                    conc.ValueString = peak.Conc2.Value.Round(format);
                }

                // Peaks whose certified value is zero or NaN are skipped, even after passing the
                // guard at the top of the method.
                double concCert = peak.ConcStandard.Value;
                if (concCert.IsZero() || double.IsNaN(concCert))
                    continue;

                // The passport cell is built from the standard concentrations of the member
                // components of this group in the current chromatogram. For an unnamed peak, the
                // members are the components with no group.
                Cell cellUConc = Gost57975GSOValueRounded.GetGroupConcGSO(indivOrGroupsPeaks.Where(p => (string.IsNullOrEmpty(peak.Name) ? string.IsNullOrEmpty(p.Group) : (p.Group == peak.Name)) && !double.IsNaN(p.ConcStandard.Value)).Select(p => p.ConcStandard).ToList());
                double prOfMeasurement = Math.Abs(peak.Conc2.Value - concCert);

                // The comparison uses both quantities rounded to two significant digits, while the
                // table shows the unrounded numbers. For example, measured 5.123, certified 5.000
                // and delta 0.134 give 0.12 ≤ 0.13, so the row is acceptable.
                double prOfMeasurementRound = double.IsNaN(prOfMeasurement) ? double.NaN : prOfMeasurement.RoundedDouble("G2");
                double confMeasurement = peak.Conc2.Delta;

                double confMeasurementRound = double.IsNaN(confMeasurement) ? double.NaN : confMeasurement.RoundedDouble("G2");

                // These flags are read from the peak's extras and default to false, so peaks that
                // never had them set are not listed.
                if (peak.Extras.GetExtraValue(OutOfTable3, false))
                {
                    noUncertDataOutOfRangePeaks.Add(peak.Name);
                }

                if (peak.Extras.GetExtraValue(RangeOutOfTable3, false))
                {
                    outOfRangePeaks.Add(peak.Name);
                }

                // When either the difference or the uncertainty is NaN, no comparison is possible
                // and the row defaults to Acceptable.
                var acceptability = Properties.Resources.CommonAcceptable;
                if (!double.IsNaN(confMeasurementRound) && !double.IsNaN(prOfMeasurementRound))
                {
                    acceptability = CombineHelper.GetAcceptability((prOfMeasurementRound <= confMeasurementRound));
                }

                section.Table.Add(new Cells(new Cell(peak.Name, "R"),
                                           new Cell(conc, true),
                                           cellUConc,
                                           double.IsNaN(prOfMeasurement) ? new Cell("-", "R") : new Cell(prOfMeasurement, format_2),
                                           double.IsNaN(confMeasurement) ? new Cell("-", "R") : new Cell(confMeasurement, format_2),
                                           new Cell(acceptability, "R")));

            }


            // The two lists can name the same peak, since each flag is checked independently.
            if (noUncertDataOutOfRangePeaks.Any())
            {
                section.Messages.AddCellStringWithList(Properties.Resources.Gost57975NoUncertData,
                    noUncertDataOutOfRangePeaks);
            }


            if (outOfRangePeaks.Any())
            {
                section.Messages.AddCellStringWithList(Properties.Resources.Gost57975ConcOutOfRangeTable3,
                    outOfRangePeaks);
            }

            return section;
        }

        // ReSharper disable once UnusedParameter.Local
        private static ReportSubSection ComponentFractionComposition(CombineData data,
          CombineSettings settings,
          List<PeakWrapper> allIndividualPeaks,
          Gost57975CompressFactor compressFactor,
          bool isExistUnknownPeaks
          )
        {
            // Sums the individual components into fractions and writes one row per fraction with
            // boiling temperature, molar mass, molar and mass percentages, and a mass
            // concentration corrected by the compressibility factor. A final row holds the sums.
            ReportSubSection section = new ReportSubSection()
            {
                Id = "Fr",
                Name = Properties.Resources.Gost57975ComponentFraction,
                Style = TableStyle.ReportTable,
                SimpleHeaders = new List<string>()
                {
                    Properties.Resources.CommonComponent,
                    Properties.Resources.CommonBoilingTemperature,
                    string.Format(Properties.Resources.Gost31369MolarMass, Properties.Resources.Gost31369MolarMassSi),
                    CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent),
                    CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent),
                    Properties.Resources.Gost57975MassConcentration
                },
                Table = new ReportTable(),
                Widths = new List<int>()
            };

            var fractionParametersList = new List<Gost57975FractionParameters>();
            var withoutMasPeaks = new List<string>();

            // The grouping by name only drives the iteration. Each fraction is built afresh from
            // the full list, and repeated fraction names are skipped.
            foreach (var group in allIndividualPeaks.GroupBy(p => p.Name))
            {
                // Takes the first peak with this name, treating null and empty names as the same
                // name.
                var alkanePeak = allIndividualPeaks.FirstOrDefault(p => string.IsNullOrEmpty(group.Key) ? string.IsNullOrEmpty(p.Name) : p.Name == group.Key);
                if (alkanePeak == null)
                    continue;
                // Named hydrocarbons with at least six carbon atoms are merged into the fraction
                // named by their Group. Every other component forms a fraction of its own, named
                // after itself.
                bool isAlkane = !string.IsNullOrEmpty(group.Key) && alkanePeak.ChemFormula != null && alkanePeak.ChemFormula.IsHydrocarbon && alkanePeak.ChemFormula.AtomCount("C") >= 6;
                string fractionName = isAlkane ? alkanePeak.Group : alkanePeak.Name;

                // A null fraction name becomes an empty string so that it compares equal to other
                // unnamed fractions in the duplicate check.
                if (string.IsNullOrEmpty(fractionName))
                    fractionName = "";

                //Если такая фракция уже есть, то пропускаем
                if (fractionParametersList.Any(f => f.Name == fractionName))
                    continue;

                var listPeaks = new List<PeakWrapper>();

                // For a merged fraction, only the first peak of each distinct component name in
                // the group is taken, so duplicates of a component are counted once.
                if (isAlkane)
                {
                    var selected = allIndividualPeaks.Where(p => p.Group == fractionName);
                    foreach (var iGroup in selected.GroupBy(p => p.Name))
                    {
                        var individual = selected.FirstOrDefault(p => p.Name == iGroup.Key);
                        if (individual != null)
                            listPeaks.Add(individual);
                    }
                }
                else
                {
                    listPeaks.Add(alkanePeak);
                }

                if (!listPeaks.Any())
                    continue;

                // The fraction parameters object computes the sums and the lists of peaks missing
                // reference data. Id is the class-level member passed along with the peaks.
                var gost57975FractionParameters = new Gost57975FractionParameters(listPeaks, fractionName, Id);
                fractionParametersList.Add(gost57975FractionParameters);

                if (gost57975FractionParameters.WithoutMolarMassPeaks.Any())
                    withoutMasPeaks.AddRange(gost57975FractionParameters.WithoutMolarMassPeaks);
            }

            // The compressibility-corrected column is blanked for every row when any component
            // lacks a molar mass. It is also blanked when components lack summation factors and
            // missing data is not being ignored.
            bool isExistMissingDataSumFactor = withoutMasPeaks.Any() || (!compressFactor.IsIgnoreMissingData && compressFactor.WithoutSumFactorPeaks.Any());
            string format = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            double summMol = 0, summMas = 0, sumSummoMolMas = 0;
            var withoutTempPeaks = new List<string>();
            var withoutTempFrNames = new List<string>();
            foreach (var fractionParameters in fractionParametersList)
            {
                // When either default value is defined for the fraction, both the boiling
                // temperature and the molar mass are taken from the defaults rather than computed.
                bool isDef = !double.IsNaN(fractionParameters.DefaultBoilingTemperature) || !double.IsNaN(fractionParameters.DefaultMolarMass);
                summMol += fractionParameters.SumConcMolar;
                summMas += fractionParameters.SumConcMass;

                // Converts the fraction's SumConcMolarMass into a mass concentration by dividing
                // by 100·Z·Vm. Each fraction's result is added to the column sum.
                double sumConcCompressFactor = (fractionParameters.SumConcMolarMass / (100 * compressFactor.CompressFactor * Vm));
                sumSummoMolMas += sumConcCompressFactor;

                double boilingTemperature = double.NaN;
                // A single component without a boiling temperature blanks the fraction's
                // temperature and adds its names to the warning.
                bool isWithoutBoilingTemper = fractionParameters.WithoutBoilingTempPeaks.Any();
                if (isWithoutBoilingTemper)
                {
                    withoutTempPeaks.AddRange(fractionParameters.WithoutBoilingTempPeaks);
                    withoutTempFrNames.Add(fractionParameters.Name);
                }
                else
                {
                    // The computed temperature is SumConcTemp divided by SumConcMolar. For
                    // example, 350 over 5 gives 70.
                    boilingTemperature = isDef ? fractionParameters.DefaultBoilingTemperature : fractionParameters.SumConcTemp / fractionParameters.SumConcMolar;
                }

                double molarMass = double.NaN;
                // The molar mass likewise becomes SumConcMolarMass divided by SumConcMolar, unless
                // a component is missing its molar mass.
                bool isZeroMolarMass = fractionParameters.WithoutMolarMassPeaks.Any();
                if (!isZeroMolarMass)
                    molarMass = isDef ? fractionParameters.DefaultMolarMass : fractionParameters.SumConcMolarMass / fractionParameters.SumConcMolar;
                

                section.Table.Add(new Cells(
                                  new Cell(fractionParameters.Name, "R"),
                                  isWithoutBoilingTemper ? new Cell("-", "R") : new Cell(boilingTemperature, "F2"),
                                  isZeroMolarMass ? new Cell("-", "R") : new Cell(molarMass, format),
                                  new Cell(fractionParameters.SumConcMolar, format),
                                  double.IsNaN(fractionParameters.SumConcMass) ? new Cell("-", "R") : new Cell(fractionParameters.SumConcMass, format),
                                  isExistMissingDataSumFactor ? new Cell("-", "R") : new Cell(sumConcCompressFactor, format)
                                  ));
            }


            // A single NaN fraction mass sum makes summMas NaN, so the mass-percent sum then shows
            // a dash.
            section.Table.Add(new Cells(
                              new Cell(Properties.Resources.CommonSum, CellStyle.TableLowerHeader, "R"),
                              new Cell(string.Empty, "R"),
                              new Cell(string.Empty, "R"),
                              new Cell(summMol, CellStyle.TableLowerHeader, format),
                              double.IsNaN(summMas) ? new Cell("-", "R") : new Cell(summMas, CellStyle.TableLowerHeader, format),
                              isExistMissingDataSumFactor ? new Cell("-", "R") : new Cell(sumSummoMolMas, CellStyle.TableLowerHeader, format)
                              ));



            // Unknown peaks produce only this message; the method returns before any of the
            // messages below are added.
            if (isExistUnknownPeaks)
            {
                section.Messages.AddCell(Properties.Resources.Gost57975ExistUnknownPeaks, "R");
                return section;
            }

            // The note about the alternative summation-factor calculation appears only when
            // missing factors are ignored and every component has a molar mass.
            if (compressFactor.IsIgnoreMissingData && !withoutMasPeaks.Any())
            {
                section.Messages.AddCellStringWithList(Properties.Resources.Gost57975AlternativeCalcSumFactor, compressFactor.WithoutSumFactorPeaks);
            }

            // Names are de-duplicated here because several fractions can report the same peaks.
            if (withoutTempFrNames.Any())
            {
                string warning = string.Format(Properties.Resources.Gost57975NoCalcBoilingTemperature, string.Join(", ", withoutTempFrNames.Distinct()), string.Join(", ", withoutTempPeaks.Distinct()));
                section.Messages.Add(new Cell(warning, "R"));
            }

            // Lists both the peaks missing summation factors and the peaks missing molar masses in
            // one message; the combined list is not de-duplicated.
            if (isExistMissingDataSumFactor)
            {
                var withoutAllData = new List<string>();
                withoutAllData.AddRange(compressFactor.WithoutSumFactorPeaks);
                withoutAllData.AddRange(withoutMasPeaks);
                section.Messages.AddCellStringWithList(Properties.Resources.Gost57975MissingReferenceData, withoutAllData);
            }
            return section;
        } 
        #endregion

    }
}
