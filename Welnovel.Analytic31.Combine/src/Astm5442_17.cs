/*
 * Builds the report section for an internal-standard distillation calculation that runs over every
 * chromatogram in a package. GetReportSection stores the calculation name in a shared static field
 * and then hands CalculationRoutine and its arguments to the common distillation error handler.
 * CalculationRoutine checks each chromatogram's weights and picks a usable internal standard peak,
 * then builds one package for each chromatogram that passes. For each package it scales
 * concentrations by a coefficient derived from the standard and works out the residue and paraffin
 * sums. It then adds the subsections chosen by the report-section parameter, and
 * GetAstm5442_17CalculationData lays out each package's inputs and sums as one table column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.CommonClasses;
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm5442_17
    {
        /// <summary>
        /// Used as the settings Id, as the only entry of Ids, as the report section Id, and as the
        /// key when looking up distillation components.
        /// </summary>
        public const string Id = "Astm5442_17";
        public const int Version = 11;

        /// <summary>
        /// Offset points for the repeatability table run from 0.5 through 5, 10 … 95 to 99.5. Every
        /// entry has K set to NaN and B set to 0.
        /// </summary>
        private static readonly DistRepeatability[] Astm5442_17Repeatability = new DistRepeatability[]
        {
            new DistRepeatability {Off = 0.5, K = double.NaN, B = 0},
            new DistRepeatability {Off = 5, K = double.NaN, B = 0},
            new DistRepeatability {Off = 10, K = double.NaN, B = 0},
            new DistRepeatability {Off = 15, K = double.NaN, B = 0},
            new DistRepeatability {Off = 20, K = double.NaN, B = 0},
            new DistRepeatability {Off = 25, K = double.NaN, B = 0},
            new DistRepeatability {Off = 30, K = double.NaN, B = 0},
            new DistRepeatability {Off = 35, K = double.NaN, B = 0},
            new DistRepeatability {Off = 40, K = double.NaN, B = 0},
            new DistRepeatability {Off = 45, K = double.NaN, B = 0},
            new DistRepeatability {Off = 50, K = double.NaN, B = 0},
            new DistRepeatability {Off = 55, K = double.NaN, B = 0},
            new DistRepeatability {Off = 60, K = double.NaN, B = 0},
            new DistRepeatability {Off = 65, K = double.NaN, B = 0},
            new DistRepeatability {Off = 70, K = double.NaN, B = 0},
            new DistRepeatability {Off = 75, K = double.NaN, B = 0},
            new DistRepeatability {Off = 80, K = double.NaN, B = 0},
            new DistRepeatability {Off = 85, K = double.NaN, B = 0},
            new DistRepeatability {Off = 90, K = double.NaN, B = 0},
            new DistRepeatability {Off = 95, K = double.NaN, B = 0},
            new DistRepeatability {Off = 99.5, K = double.NaN, B = 0}
        };
        /// <summary>
        /// Shared by all calls, because it is static: GetReportSection must assign it before
        /// CalculationRoutine runs. CalculationRoutine reads it for the config, the components and
        /// the settings table.
        /// </summary>
        private static string _calcName;


        /// <summary>
        /// Builds an active, enabled settings object for this calculation, with the parameter list
        /// copied from Astm5442_17Config.DefaultParameters into an observable collection.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var result = new CalculationSettings();
            result.Id = Id;
            result.Ids = new[] { Id };
            result.Version = Version;
            result.IsActive = true;
            result.IsEnabled = true;
            result.Parameters = new ObservableCollection<Parameter>(Astm5442_17Config.DefaultParameters());
            return result;
        }

        /// <summary>
        /// Entry point for the report. It returns a section with a message and no subsections when
        /// the package's chromatogram number is zero. Otherwise CalculationRoutine fills the
        /// section's subsections, and the calculation's errors are appended after it has run.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;

            var reportSection = new ReportSection
                                    {
                                        Id = Id,
                                        Name = CombineHelper.GetName(_calcName),
                                        IsNewPdfPage = settings.Calculations.IsNewPage(_calcName),
                                        SubSections = new List<ReportSubSection>(),
                                        Messages = new Cells()
                                    };

            // A zero chromatogram number is taken to mean that no chromatogram is selected, so no
            // calculation is attempted.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // The argument order data, settings, reportSection must match the index casts at the
            // top of CalculationRoutine.
            DistillationCommonFunctions.DistillationHandleError(reportSection, CalculationRoutine, new object[] { data, settings, reportSection });

            // This runs after the routine, so the errors stored for this calculation name appear
            // after any subsections the routine added.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            return reportSection;
        }

        /// <summary>
        /// Unpacks its arguments by position and validates every chromatogram. Each problem is
        /// collected as a message rather than stopping the loop, so all faults across all
        /// chromatograms are reported together. It only throws when no chromatogram produced a
        /// package and at least one error was collected. The valid packages go through the
        /// distillation calculator, and their results feed the report builder.
        /// </summary>
        private static List<DistillationPackageResult> CalculationRoutine(object[] args)
        {
            var data = (CombineData)args[0];
            var settings = (CombineSettings)args[1];
            var reportSection = (ReportSection)args[2];

            var config = new Astm5442_17Config(settings, Id, _calcName);

            var cErrors = new List<string>();
            var packages = new List<Astm5442_17DistillationPackage>();

            foreach (var chrom in data.Package.AllChromatograms)
            {
                var chromNumber = chrom.Number;
                var chromOk = true;
                // A zero standard weight marks the chromatogram as unusable, but the checks still
                // go on, so its other problems are reported in the same pass.
                var stdWeight = DistillationCommonFunctions.GetTotalWeightFromPassport(chrom, 0);
                if (stdWeight == 0)
                {
                    var error = string.Format(Resources.Astm5442ErrorStandardWeightNotSetted, chromNumber);
                    cErrors.Add(error);
                    chromOk = false;
                }
                // The sample weight check works the same way. Only an exact zero is rejected, and
                // this value later becomes a divisor in Coeff5442.
                var weight = DistillationCommonFunctions.GetWeightFromPassport(chrom, 0);
                if (weight == 0)
                {
                    var error = string.Format(Resources.Astm5442ErrorWeightNotSetted, chromNumber);
                    cErrors.Add(error);
                    chromOk = false;
                }

                var normDetectorId = config.NormDetectorId;
                // Without this channel the chromatogram gets an error and never reaches the
                // package list, even though chromOk itself is left unchanged.
                var normChannel = CombineBase.FindChannel(chrom.Channels, normDetectorId);
                if (normChannel == null)
                {
                    var error = string.Format("#{0} {1}", chromNumber, Resources.DistillationErrorNormalizationChannelNotFoundWithoutName);
                    cErrors.Add(error);
                }
                else
                {
                    // Standard names are ordered by peak top time, then by retention time, then 0,
                    // and de-duplicated. The earliest-eluting standard is therefore tried first.
                    var stdNames = normChannel.Peaks.Where(p => !string.IsNullOrEmpty(p.Standard)).OrderBy(p => p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? default(double)).Select(p => p.Standard).Distinct();
                    if (stdNames.Count() < 1)
                    {
                        var error = string.Format(Resources.Astm5442ErrorInternalStdNotSetted, chromNumber);
                        cErrors.Add(error);
                    }
                    else
                    {
                        // These keep the values of the first standard that passes all checks; if
                        // none passes they keep their defaults and the chromatogram is dropped.
                        double stdArea = 0, stdConc = 0;
                        string stdName = "";
                        var stdIsParaffin = false;
                        // Errors for the standards that were tried are held apart and reported
                        // only if no standard succeeds. For example, if the first standard lacks a
                        // concentration but the second one passes, no error is shown.
                        var cStdErrors = new List<string>();
                        var stdFlag = false;
                        foreach (var stdN in stdNames)
                        {
                            var stdNameTrimmed = stdN.ToSynonym();
                            // Peaks match when their synonym form equals the standard's synonym,
                            // ignoring case, and only peaks that have Points are counted.
                            var stdPeaks = normChannel.Peaks.Where(p => string.Equals(p.Name.ToSynonym(), stdNameTrimmed, StringComparison.OrdinalIgnoreCase) && p.Points != null);
                            if (stdPeaks.Count() < 1)
                            {
                                var error = string.Format(Resources.Astm5442ErrorInternalStdNotIdentified, chromNumber, stdN);
                                cStdErrors.Add(error);
                            }
                            else
                            {
                                // A standard can appear as a plain peak (Value0 empty) and as a
                                // peak marked "par". The plain one is required, because the
                                // concentration is always read from it.
                                var stdPeakParaffin = stdPeaks.FirstOrDefault(p => p.Strings.Value0 == "par");
                                var stdPeak = stdPeaks.FirstOrDefault(p => string.IsNullOrEmpty(p.Strings.Value0));
                                if (stdPeak == null)
                                {
                                    var error = string.Format(Resources.Astm5442ErrorInternalStdNotIdentified, chromNumber, stdN);
                                    cStdErrors.Add(error);
                                    continue;
                                }
                                stdIsParaffin = stdPeakParaffin != null;

                                // The area comes from the "par" peak when one exists, and
                                // otherwise from the plain peak. The paraffin flag set just above
                                // is kept in the package so that the later area summation receives
                                // it.
                                var curStdArea = stdIsParaffin ? stdPeakParaffin.Calculation.Area : stdPeak.Calculation.Area;
                                // Negative comparisons are used so that a NaN area or
                                // concentration also fails the check.
                                if (!(curStdArea > 0))
                                {
                                    var error = string.Format(Resources.Astm5442ErrorInternalStdNotIdentified, chromNumber, stdN);
                                    cStdErrors.Add(error);
                                }
                                var curStdConc = stdPeak.Concentration.Value;
                                if (!(curStdConc > 0))
                                {
                                    var error = string.Format(Resources.Astm5442ErrorInternalStdConcNotSetted, chromNumber, stdN);
                                    cStdErrors.Add(error);
                                }
                                // The loop stops at the first standard where both area and
                                // concentration are positive; later standards are not looked at.
                                if (curStdArea > 0 && curStdConc > 0)
                                {
                                    stdFlag = true;
                                    stdName = stdN;
                                    stdArea = curStdArea;
                                    stdConc = curStdConc;
                                    break;
                                }
                            }
                        }
                        // Every standard failed, so its collected reasons become chromatogram
                        // errors and the chromatogram is skipped.
                        if (!stdFlag)
                        {
                            cErrors.AddRange(cStdErrors);
                            chromOk = false;
                        }

                        if (chromOk)
                        {
                            // Each surviving chromatogram becomes one package, labelled "#"
                            // followed by its number, and this label later serves as its column
                            // header.
                            var distChannel = new DistillationChannel(normChannel, chromNumber, true, true, false);
                            var package = new Astm5442_17DistillationPackage(string.Format("#{0}", chromNumber), distChannel)
                                              {
                                                  AreaStd = stdArea,
                                                  ConcStd = stdConc,
                                                  WeightStd = stdWeight,
                                                  Weight = weight,
                                              };
                            package.StandardName = stdName;
                            package.StandardIsParaffin = stdIsParaffin;
                            packages.Add(package);
                        }
                    }
                }
            }
            // If at least one package survives, the errors from the skipped chromatograms are not
            // thrown. They are shown only as messages in the calculation-data table.
            if (packages.Count() < 1 && cErrors.Count() > 0)
            {
                throw new DistillationSetException(cErrors);
            }

            // Components are loaded for this calculation id and name, and every one of them is
            // switched to the AbsDC absolute-check type before the calculator is built.
            var components = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, 20.0, 25.0);
            components.ForEach(c => { c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC); });
            var calculator = new DistillationBaseCalculator(components, config);

            foreach (var package in packages)
            {
                // The internal-standard factor; for valid packages the denominators are nonzero,
                // so it is finite.
                var k5442 = package.Coeff5442();

                List<string> cErrors2;
                LinearChange change;
                // Peaks and the linear change found here are passed, together with k5442, into the
                // concentration calculation that runs without normalization. The custom-fractions
                // flag is true whenever the config has any custom temperature fractions.
                var peaks = calculator.GetPeaks(package, true, out cErrors2, out change);

                package.DistillationPackage = calculator.CalculateConcentrationsWithoutNorm(peaks, package.Uid, package.PackageId, change, config.CustomTemperatureFractions.Count() > 0, true, false, k5442, 0.0);

                // The residue is 100 minus the common concentration of every group. For example,
                // groups summing to 97.3 leave 2.7, and groups summing to 101.2 would give -1.2,
                // which is then clamped to 0.
                var residue = 100.0;
                double paraffinSum = 0, nonParaffinSum = 0;
                foreach (var distGroup in package.DistillationPackage.Groups)
                {
                    paraffinSum += distGroup.ParaffinConcentration;
                    nonParaffinSum += distGroup.NonParaffinConcentration;
                    residue -= distGroup.CommonConcentration;
                }
                if (residue < 0)
                {
                    residue = 0;
                }
                package.DistillationPackage.Residue = residue;
                package.Residue = residue;
                package.NParaffinSum = paraffinSum;
                package.NonParaffinSum = nonParaffinSum;

                // The quality-factor window and coefficient come from config. The summed channel
                // area is stored as the sample area shown in the report.
                var qfCoeff = new DistillationQfCoefficient { BeginTime = config.QfWindowBegin, EndTime = config.QfWindowEnd, Value = config.QfCoefficient };
                package.Area = DistillationCommonFunctions.SumAreas(package.NormalizationChannel.Channel, qfCoeff, package.StandardName.ToSynonym(), package.StandardIsParaffin);
            }

            // The common result is built from the per-package results in package order, and the
            // repeatability and fraction tables are derived from it.
            var packageResults = packages.Select(p => p.DistillationPackage).ToList();
            var common = new DistillationCommonResult(packageResults);

            var reportBuilder = new DistillationBaseReportBuilder(config);

            // Each key checked here is one of the values offered by the report-section parameter
            // in Astm5442_17Config, so the spellings must match.
            if (reportBuilder.IsIncludeSubSection("CommonSettings"))
            {
                reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new[] { Astm5442_17Config.PassportKeys }));
            }
            // The chromatogram-info subsection is added without a section check.
            reportSection.AddSubSection(reportBuilder.GetChromatogramInfo(data, null));
            // This key gates the calculation-data table built by GetAstm5442_17CalculationData,
            // which also carries the errors of the skipped chromatograms.
            if (reportBuilder.IsIncludeSubSection("Astm5307CalculationData"))
            {
                reportSection.AddSubSection(GetAstm5442_17CalculationData(packages, config, cErrors));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationFractionalCompositionByDistillatePercentage"))
            {
                reportSection.AddSubSection(reportBuilder.GetFractionalCompositionByDistillatePercentageTable(common, config));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationFractionalCompositionByDistillationTemperature"))
            {
                reportSection.AddSubSection(reportBuilder.GetFractionalCompositionByDistillationTemperatureTable(common, config));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationCustomCompositionFractionsByTemperatureShort"))
            {
                reportSection.AddSubSection(reportBuilder.GetCustomFractionalCompositionByDistillationTemperatureTable(common, config));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationCompositionFractions"))
            {
                reportSection.AddSubSection(reportBuilder.GetTemperatureFractionCompositionTable(common, config));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationCustomCompositionFractions"))
            {
                reportSection.AddSubSection(reportBuilder.GetCustomTemperatureFractionCompositionTable(common, config));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationGroupProfiles"))
            {
                reportSection.AddSubSection(reportBuilder.GetGroupProfilesTable(common));
            }
            if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
            {
                // The fixed offset table above is passed here to drive the repeatability rows.
                reportSection.AddSubSection(reportBuilder.ReportOffsRepeatability(common, config, Astm5442_17Repeatability, false));
            }
            if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
            {
                reportSection.AddSubSection(reportBuilder.ReportOffsDiagram(common, config));
            }

            return packageResults;
        }

        /// <summary>
        /// Builds a table whose first column holds row labels and which has one further column per
        /// package, using the package id as the header. The rows are weights, standard data, areas,
        /// paraffin sums, their total and the residue.
        /// </summary>
        private static ReportSubSection GetAstm5442_17CalculationData(List<Astm5442_17DistillationPackage> packages, Astm5442_17Config config, List<string> errors)
        {
            // The empty first header sits above the label column.
            var sHeaders = new List<string> { "" };
            packages.ForEach(p => sHeaders.Add(p.PackageId));

            var subsection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.Astm5307CalculationData,
                Style = TableStyle.Gost2,
                SimpleHeaders = sHeaders,
                Table = new ReportTable(),
                Messages = new Cells()
            };

            // When rounding is turned off, "R" shows full precision. Otherwise the areas and sums
            // use the configured format.
            string round = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            // Weights and concentration get at least four decimals: configured digits 2 give "F4",
            // and 6 give "F6".
            string roundMinF4 = ReportExt.IsNotRound ? "R" : string.Format("F{0}", Math.Max(config.RoundFormatDigits, 4));

            var sampleWeight = new Cells { new Cell(Resources.Astm5442SampleWeight, "R") };
            packages.ForEach(p => sampleWeight.Add(new Cell(p.Weight, roundMinF4)));
            subsection.Table.Add(sampleWeight);

            var standardWeight = new Cells { new Cell(Resources.Astm5442StandardWeight, "R") };
            packages.ForEach(p => standardWeight.Add(new Cell(p.WeightStd, roundMinF4)));
            subsection.Table.Add(standardWeight);
            var standardConc = new Cells { new Cell(Resources.Astm5442StandardConc, "R") };
            packages.ForEach(p => standardConc.Add(new Cell(p.ConcStd, roundMinF4)));
            subsection.Table.Add(standardConc);
            var standard = new Cells { new Cell(Resources.PeakParamStandard, "R") };
            packages.ForEach(p => standard.Add(new Cell(p.StandardName, CellStyle.TrimEnd, "R")));
            subsection.Table.Add(standard);
            var standardArea = new Cells { new Cell(Resources.Astm5442StandardArea, "R") };
            packages.ForEach(p => standardArea.Add(new Cell(p.AreaStd, round)));
            subsection.Table.Add(standardArea);

            var sampleArea = new Cells { new Cell(Resources.Astm5442SampleArea, "R") };
            packages.ForEach(p => sampleArea.Add(new Cell(p.Area, round)));
            subsection.Table.Add(sampleArea);
            var paraffinSum = new Cells { new Cell(Resources.Astm5442NParaffinSum, "R") };
            packages.ForEach(p => paraffinSum.Add(new Cell(p.NParaffinSum, round)));
            subsection.Table.Add(paraffinSum);

            var nonParaffinSum = new Cells { new Cell(Resources.Astm5442NonParaffinSum, "R") };
            packages.ForEach(p => nonParaffinSum.Add(new Cell(p.NonParaffinSum, round)));
            subsection.Table.Add(nonParaffinSum);
            var total = new Cells { new Cell(Resources.Astm5442Total, "R") };
            packages.ForEach(p =>
            {
                var value = p.NParaffinSum + p.NonParaffinSum;
                // The total is the paraffin sum plus the non-paraffin sum; anything above 100 is
                // shown with the warning style, for example 60.5 + 40.1 = 100.6.
                var cellStyle = value > 100 ? CellStyle.Warning : CellStyle.Normal;
                total.Add(new Cell(value, cellStyle, round));
            });
            subsection.Table.Add(total);

            var residue = new Cells { new Cell(Resources.Astm5442Residue, "R") };
            packages.ForEach(p => residue.Add(new Cell(p.Residue, round)));
            subsection.Table.Add(residue);

            // Only the messages from skipped chromatograms reach this table, because the routine
            // throws instead when no package survived.
            if (errors.Count() > 0)
            {
                errors.ForEach(e => subsection.Messages.AddCell(e, "R"));
            }

            return subsection;
        }
    }
}
