/*
 * Builds the report section for the EN 15199-2:2020 distillation calculation from a package of
 * chromatograms. GetReportSection splits the chromatograms into heavy-part analyses and standards
 * and turns each usable one into a distillation package. Standards are processed first, because
 * the average of their RF values feeds the residue and RC step of every heavy package. Report
 * subsections are then added in a fixed order, with early exits when there is no analysis data or
 * when a heavy distillation failed. The static _calcName is set at the start of each
 * GetReportSection call and read by the rest of that call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.ReportHelper;

using Welnovel.Analytic31.Combine.Properties;



namespace Welnovel.Analytic31.Combine.Calculations
{
    public class En15199_2_2020
    {
        /// <summary>
        /// Used as the section Id and as the key when the reference is looked up for standard
        /// control and report subsections.
        /// </summary>
        public const string Id = "En15199_2_2020";
        public const int Version = 10;
        /// <summary>
        /// Key passed to CombineBase.GetAdditionalChromatograms to fetch the standard chromatograms
        /// chosen for this calculation.
        /// </summary>
        public const string StandardChromatograms = "DistillationStandardChromatograms";

        /// <summary>
        /// Returns new settings that are active and enabled, stamped with this calculation's Id and
        /// Version and filled with En15199_2_2020Config's default parameters.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var cs = new CalculationSettings
            {
                Id = En15199_2_2020.Id,
                Version = En15199_2_2020.Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(En15199_2_2020Config.DefaultParameters()),
            };
            return cs;
        }
		
        /// <summary>
        /// Offset repeatability table handed to ReportOffsRepeatability, with rows in ascending Off
        /// order. K is zero in every row, so each row contributes only its constant B.
        /// </summary>
        private static readonly DistRepeatability[] En15199_2_2020Repeatability =
        {
            new DistRepeatability { Off = 0.5  , K = 0, B = 2.1 },
            new DistRepeatability { Off = 5    , K = 0, B = 0.9 },
            new DistRepeatability { Off = 10   , K = 0, B = 0.7 },
            new DistRepeatability { Off = 20   , K = 0, B = 0.8 },
            new DistRepeatability { Off = 30   , K = 0, B = 0.8 },
            new DistRepeatability { Off = 40   , K = 0, B = 1.2 },
            new DistRepeatability { Off = 50   , K = 0, B = 1.4 },
            new DistRepeatability { Off = 60   , K = 0, B = 2.0 },
            new DistRepeatability { Off = 70   , K = 0, B = 2.9 },
            new DistRepeatability { Off = 80   , K = 0, B = 4.0 },
            new DistRepeatability { Off = 90   , K = 0, B = 5.9 },
            new DistRepeatability { Off = 95   , K = 0, B = 8.1 },
        };

        /// <summary>
        /// Temperature repeatability table handed to ReportTemperatureRepeatability, with rows in
        /// ascending Off order. The two lowest rows carry an explicit View text in place of the
        /// number, and the last row has B = NaN.
        /// </summary>
        private static readonly DistRepeatability[] En15199_2_2020TemperatureRepeatability =
        {
            new DistRepeatability { Off = 300    , K = 0, B = 0.099, View="&lt; 0.1" },
            new DistRepeatability { Off = 350    , K = 0, B = 0.099, View="&lt; 0.1" },
            new DistRepeatability { Off = 400    , K = 0, B = 0.1 },
            new DistRepeatability { Off = 450    , K = 0, B = 0.2 },
            new DistRepeatability { Off = 500    , K = 0, B = 0.3 },
            new DistRepeatability { Off = 550    , K = 0, B = 0.4 },
            new DistRepeatability { Off = 600    , K = 0, B = 0.6 },
            new DistRepeatability { Off = 650    , K = 0, B = 0.8 },
            new DistRepeatability { Off = 700    , K = 0, B = 1.0 },
            new DistRepeatability { Off = 750    , K = 0, B = Double.NaN },
        };

        private static string _calcName;

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The name is stored statically so the lambda and helpers below use the same
            // calculation name for note keys, settings and reference lookups.
            _calcName = calcName;

            var reportSection = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells(), // Errors with splitter
            };

            // Any chromatogram whose Number is not zero counts as an analysis chromatogram. The
            // query is lazy, so it is enumerated again each time it is counted or passed on.
            var heavyChromatograms = data.Package.AllChromatograms.Where(ch => ch.Number != 0);
            var isExistAnalysisChromatograms = heavyChromatograms.Count() > 0;

            var standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                StandardChromatograms);
            var isExistStandardChromatograms = standardChromatograms.Count() > 0;

            // A bare section carrying the "not selected" message is returned only when both groups
            // are empty. A run with standards but no analyses still goes on to produce standard
            // control output.
            if (!isExistAnalysisChromatograms && !isExistStandardChromatograms)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var config = new En15199_2_2020Config(settings, Id, _calcName);
            var reportBuilder = new DistillationBaseReportBuilder(config);

            // All calculation and report building runs inside this delegate. A return inside it
            // ends only the delegate, so errors are still attached after it.
            DistillationCommonFunctions.DistillationHandleError(reportSection, () =>
            {
                List<En15199_2_2020DistillationPackage> standardPackages, heavyPackages;
                List<string> standardErrors, heavyErrors;
                // Heavy packages are built from heavyChromatograms and standard packages from
                // standardChromatograms, each with its own error list.
                MakeEn15199_2_2020DistillationPackages(heavyChromatograms, standardChromatograms, config,
                    out standardPackages,
                    out heavyPackages, out standardErrors, out heavyErrors);

                // When no standard survives validation, the residue factor is switched off, so
                // fStdResidue below becomes 0.
                if (standardPackages.Count() < 1)
                {
                    config.CalculateStandardResidue = false;
                }


                var distillationComponents = DistillationCommonFunctions.GetDistillationComponents(settings, Id,
                    _calcName, 20, 25);
                // Every component is switched to the AbsDC absolute check before the calculator is
                // created with them.
                distillationComponents.ForEach(c => { c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC); });

                var calculator = new DistillationBaseCalculator(distillationComponents, config);

                // The Qf window and coefficient from the config are shared by the area calculation
                // of both standard and heavy packages.
                var qfCoefficient = new DistillationQfCoefficient()
                {
                    BeginTime = config.QfWindowBegin,
                    EndTime = config.QfWindowEnd,
                    Value = config.QfCoefficient
                };

                // For each standard, the area is computed first, then the response factor, then
                // the distillation normalised to 100. Errors go to standardErrors, which the
                // standard control section shows later.
                foreach (var sp in standardPackages)
                {
                    sp.CalculateArea(qfCoefficient);
                    sp.CalculateResponseFactor();
                    List<string> currentDistillationErrors;
                    sp.DistillationPackage =
                        calculator.CalculateDistillation(sp, false, 100, false, out currentDistillationErrors);
                    standardErrors.AddRange(currentDistillationErrors);
                }

                // Placed after the standard loop, so the RF values being averaged are the ones the
                // loop prepared. The result is 0 when the residue factor is disabled.
                var fStdResidue = config.CalculateStandardResidue
                    ? CombineHelper.AverageBySettings(standardPackages, true, sp => sp.En15199_2_2020Result.RF, 0)
                    : 0;


                var heavyDistillationErrors = new List<string>();
                // Each heavy package uses the averaged standard factor for its residue and RC.
                // Custom temperature fractions are requested only when the config defines at least
                // one, and normalisation uses config.NormPercent.
                foreach (var hp in heavyPackages)
                {
                    hp.CalculateArea(qfCoefficient);
                    hp.CalculateResidueAndRC(fStdResidue);
                    List<string> currentDistillationErrors;
                    hp.DistillationPackage =
                        calculator.CalculateDistillation(hp, config.CustomTemperatureFractions.Count() > 0,
                            config.NormPercent, false, out currentDistillationErrors);
                    heavyDistillationErrors.AddRange(currentDistillationErrors);
                    // The same errors go into two lists. heavyErrors is shown in the chromatogram
                    // info subsection added below. heavyDistillationErrors only decides whether
                    // the result sections are built.
                    heavyErrors.AddRange(currentDistillationErrors);
                }

                if (reportBuilder.IsIncludeSubSection("CommonSettings"))
                {
                    // The "Astm7169Keys" entry is passed to GetCalculationSettingsForReport along
                    // with the settings and calculation name.
                    reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName,
                    new[] { "Astm7169Keys" }));
                }
                // Always added, whatever the subsection settings are, so chromatogram-level and
                // distillation errors reach the report even when the run stops early.
                reportSection.AddSubSection(
                    reportBuilder.GetAnalysisAndStandardChromatogramsInfo(
                        heavyChromatograms, standardChromatograms, heavyErrors));

                if (reportBuilder.IsIncludeSubSection("Astm5307CalculationData"))
                {
                    reportSection.AddSubSection(GetEn15199_2_2020CalculationData(
                        standardPackages, heavyPackages, config));
                }

                if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
                {
                    // Standards whose distillation produced no package result are left out of the
                    // combined standard result.
                    var sps = new List<DistillationPackageResult>();
                    foreach (var sp in standardPackages)
                    {
                        if (sp.DistillationPackage != null)
                        {
                            sps.Add(sp.DistillationPackage);
                        }
                    }

                    var standDC = new DistillationCommonResult(sps);
                    var reference = CombineHelper.GetReference(settings.Calculations, En15199_2_2020.Id, _calcName);
                    var standardControlSection =
                        reportBuilder.StandardControl(standDC, reference, config, standardErrors, false);
                    standardControlSection.ForEach(s =>
                    {
                        reportSection.AddSubSection(s);
                    });
                }

                // Standard control output is already in the section, so a standards-only run keeps
                // it and adds an error note instead of analysis results.
                if (!isExistAnalysisChromatograms)
                {
                    CombineBase.AddNote(data, NoteType.Error, _calcName + "HasNotAnalysisChromatograms", Resources.Gost32918NoChromatogramsToCalculation);
                    return;
                }
                // Any heavy distillation error stops result building without a further note. The
                // messages were already listed through heavyErrors.
                if (heavyDistillationErrors.Count() > 0)
                {
                    return;
                }
				

                var dhas = new List<DistillationPackageResult>();
                foreach (var hp in heavyPackages)
                {
                    if (hp.DistillationPackage != null)
                    {
                        dhas.Add(hp.DistillationPackage);
                    }
                }

                // Reached only when every heavy package's distillation result was null, for
                // example when no chromatogram passed validation, and records a note.
                if (dhas.Count() < 1)
                {
                    CombineBase.AddNote(data, NoteType.Error, _calcName + "HasNotAnalysisData", Resources.DistillationErrorDataEmpty);
                    return;
                }

                // All valid heavy results are combined into one result, which every remaining
                // subsection is built from.
                var dc = new DistillationCommonResult(dhas);
                var reportSubSections = reportBuilder.MakeReportSubSections(dc, config,
                    CombineHelper.GetReference(settings.Calculations, En15199_2_2020.Id, _calcName));

                //add report sub sections into main report section
                foreach (var rs in reportSubSections)
                {
                    reportSection.AddSubSection(rs);
                }

                //add repeatability
                if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
                {
                    // The repeatability title comes first, then the offset table, then the
                    // temperature table.
                    reportSection.AddSubSection(reportBuilder.ReportRepeatabilityTitle(dc));

                    reportSection.AddSubSection(reportBuilder.ReportOffsRepeatability(dc, config,
                        En15199_2_2020Repeatability, true));

                    reportSection.AddSubSection(reportBuilder.ReportTemperatureRepeatability(dc,
                        En15199_2_2020TemperatureRepeatability));
                }

                //add diagram
                if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
                {
                    reportSection.AddSubSection(reportBuilder.ReportOffsDiagram(dc, config));
                }


                // Peak information is added unconditionally once results exist, and it is the last
                // content in the section.
                var peakReportSubSections = reportBuilder.PeaksInfo(dc, config);
                foreach (var rs in peakReportSubSections)
                {
                    reportSection.AddSubSection(rs);
                }
				
            });

            // Runs after the delegate however it ended, so errors recorded under this calculation
            // name are added to the section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection);

            return reportSection;
        }

        /// <summary>
        /// Both groups use the normalisation detector from the config. The heavy group is built
        /// first.
        /// </summary>
        private static void MakeEn15199_2_2020DistillationPackages(IEnumerable<Chromatogram.Model.Chromatogram> heavyChromatograms, IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms, En15199_2_2020Config config,
            out List<En15199_2_2020DistillationPackage> standardPackages, out List<En15199_2_2020DistillationPackage> heavyPackages, out List<string> standardErrors, out List<string> heavyErrors)
        {
            MakeEn15199_2_2020DistillationPackagesByType(heavyChromatograms, false, config.NormDetectorId, out heavyPackages, out heavyErrors);
            MakeEn15199_2_2020DistillationPackagesByType(standardChromatograms, true, config.NormDetectorId, out standardPackages, out standardErrors);
        }

        /// <summary>
        /// Classifies each chromatogram by CalcType.Id, checks its passport masses and finds its
        /// normalisation channel. Only chromatograms that pass every check become packages, and
        /// failures become messages.
        /// </summary>
        private static void MakeEn15199_2_2020DistillationPackagesByType(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms,
            bool isStandardType, string normDetectorIdSettings,
            out List<En15199_2_2020DistillationPackage> packages, out List<string> errorMessages)
        {
            packages = new List<En15199_2_2020DistillationPackage>();
            errorMessages = new List<string>();
            var undefTypeList = new List<string>();
            foreach (var chromatogram in chromatograms)
            {
                var n = chromatogram.Number;
                // Chromatograms with no calc type are collected separately and moved to the front
                // of the messages at the end.
                if (chromatogram.CalcType.Id == null || chromatogram.CalcType.Id == "None")
                {
                    var messageError = string.Format(Resources.DistillationWarningNotSetExtType, n);
                    undefTypeList.Add(messageError);
                    continue;
                }


                // In standard mode only "SimDisStandard" is accepted. In heavy mode only
                // "SimDisHeavyPart" is accepted. Exactly one of the two flags can be true.
                var isStandard = !isStandardType ? false : chromatogram.CalcType.Id == "SimDisStandard";
                var isHeavy = isStandardType ? false : chromatogram.CalcType.Id == "SimDisHeavyPart";
                if (!isStandard && !isHeavy)
                {
                    // In heavy mode, "SimDisDHA" and "SimDisStandard" chromatograms are skipped
                    // without a message. Every other mismatch, and every mismatch in standard
                    // mode, is reported.
                    if (isStandardType || (chromatogram.CalcType.Id != "SimDisDHA" && chromatogram.CalcType.Id != "SimDisStandard"))
                    {
                        var messageError = string.Format(Resources.DistillationNotMatchExtendedType, n);
                        errorMessages.Add(messageError);
                    }

                    continue;
                }

                // Both masses are checked before skipping, so a chromatogram missing both reports
                // two messages.
                var skipThisChromatogram = false;

                var oilMass = DistillationCommonFunctions.GetTotalWeightFromPassport(chromatogram, 0);
                if (oilMass == 0)
                {
                    var message = string.Format(
                        isStandard
                            ? Resources.Astm7169ErrorTotalWeightWithStandardNotSetted
                            : Resources.Astm7169ErrorTotalWeightWithOilNotSetted, n);
                    errorMessages.Add(message);
                    skipThisChromatogram = true;
                }

                var weight = DistillationCommonFunctions.GetWeightFromPassport(chromatogram, 0);
                if (weight == 0)
                {
                    var message = string.Format(
                        isStandard ? Resources.Astm7169ErrorWeightNotSetted : Resources.Astm5307ErrorWeightNotSetted,
                        n);
                    errorMessages.Add(message);
                    skipThisChromatogram = true;
                }

                if (skipThisChromatogram)
                {
                    continue;
                }

                // A standard prefers the channel named in the "ChannelName" extra of its fractions
                // process. An empty or missing name keeps the configured detector.
                var normDetectorId = normDetectorIdSettings;
                if (isStandard)
                {
                    var processWithDetector = chromatogram.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                    var normChannelName = processWithDetector?.Extras.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";
                    if (!string.IsNullOrEmpty(normChannelName))
                    {
                        normDetectorId = normChannelName;
                    }
                }
                Channel normChannel = CombineBase.FindChannel(chromatogram.Channels, normDetectorId);
                if (isStandard && normChannel == null)
                {
                    // For standards only, the fallback order is the configured detector, then the
                    // first integrable channel. Heavy chromatograms get no fallback.
                    normChannel = CombineBase.FindChannel(chromatogram.Channels, normDetectorIdSettings) ?? chromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable);
                }
                if (normChannel == null)
                {
                    // Only the heavy message names the detector that was looked for.
                    var message = !isHeavy
                        ? $"#{n} {Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}"
                        : $"#{n} {string.Format(Resources.DistillationErrorNormalizationChannelNotFound, normDetectorId)}";
                    errorMessages.Add(message);
                    continue;
                }

                // The package id is "#" plus the chromatogram number, and it becomes the column
                // header in the calculation data table.
                var distillationChannel = new DistillationChannel(normChannel, n, true, true, false);
                var sp = new En15199_2_2020DistillationPackage($"#{n}", distillationChannel, normChannel, weight, oilMass, isStandard);
                packages.Add(sp);
            }

            // Insert puts the info line at position 0, then InsertRange puts the undefined-type
            // messages before it. For example, two untyped chromatograms and one other error give
            // [u1, u2, info, e1].
            if (undefTypeList.Count() > 0)
            {
                errorMessages.Insert(0, Resources.DistillationSetExtTypeInfo);
                errorMessages.InsertRange(0, undefTypeList);
            }
        }

        /// <summary>
        /// Builds the horizontal calculation data table, with a label column followed by one column
        /// per package, standards first and then heavy. Returns null when there are no packages at
        /// all.
        /// </summary>
        private static ReportSubSection GetEn15199_2_2020CalculationData(List<En15199_2_2020DistillationPackage> standardPackages, List<En15199_2_2020DistillationPackage> heavyPackages, En15199_2_2020Config config)
        {
            var packages = new List<En15199_2_2020DistillationPackage>();
            packages.AddRange(standardPackages);
            packages.AddRange(heavyPackages);
            var pCount = packages.Count();
            if (pCount < 1)
            {
                return null;
            }

            var sHeaders = new List<string>() { "" };
            packages.ForEach(p =>
            {
                sHeaders.Add(p.PackageId);
            });

            var rs = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.Astm5307CalculationData,
                Style = TableStyle.Horizontal,
                SimpleHeaders = sHeaders,
                Table = new ReportTable()
            };

            // "R" replaces every format when rounding is disabled. roundE swaps F for E, so "F3"
            // becomes "E3". roundMinF4 keeps at least four decimals: 2 digits gives "F4", and 6
            // gives "F6".
            var round = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            var roundE = ReportExt.IsNotRound ? "R" : round.Replace("F", "E");
            var roundMinF4 = ReportExt.IsNotRound ? "R" : $"F{Math.Max(config.RoundFormatDigits, 4)}";
            var oilMass = new Cells { new Cell(Resources.Astm7169OilMass, "R") };
            packages.ForEach(p =>
            {
                oilMass.Add(new Cell(p.En15199_2_2020Result.Weight, roundMinF4));
            });
            rs.Table.Add(oilMass);

            var standardMass = new Cells { new Cell(Resources.Astm7169SolventMass, "R") };
            packages.ForEach(p =>
            {
                standardMass.Add(new Cell(p.En15199_2_2020Result.WeightStd, roundMinF4));
            });
            rs.Table.Add(standardMass);

            var oilConc = new Cells { new Cell(Resources.Astm7169OilConcentrationInSample, "R") };
            packages.ForEach(p =>
            {
                oilConc.Add(new Cell(p.En15199_2_2020Result.OilConc, roundMinF4));
            });
            rs.Table.Add(oilConc);

            var area = new Cells { new Cell(Resources.CommonArea, "R") };
            packages.ForEach(p =>
            {
                area.Add(new Cell(p.En15199_2_2020Result.Area, round));
            });
            rs.Table.Add(area);

            // The summary rows hold one value in the first package column. pCount − 1 blank cells
            // pad each row to the full column count.
            var emptyCells = Enumerable.Repeat(new Cell("", "R"), pCount - 1).ToList();
            // The RF average is recomputed here without checking CalculateStandardResidue, so this
            // row shows the average even when the residue step used 0.
            var fStdResidue = CombineHelper.AverageBySettings(standardPackages, true, sp => sp.En15199_2_2020Result.RF, 0);
            var responseFactor = new Cells()
            {
                new Cell(Resources.Astm7169ResponseFactor, "R"),
                new Cell(fStdResidue, roundE)
            };

            emptyCells.ForEach(ec =>
            {
                responseFactor.AddCell(ec);
            });
            rs.Table.Add(responseFactor);

            var isExistsHeavy = heavyPackages.Count() > 0;
            var recovery = new Cells()
            {
                new Cell(Resources.Astm7169Recovery, "R")
            };
            if (isExistsHeavy)
            {
                // RC and RCOriginal are averaged separately across the heavy packages.
                var fDegree = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.En15199_2_2020Result.RC, 0);
                var fDegree100 = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.En15199_2_2020Result.RCOriginal, 0);
                var cell = new Cell(fDegree, CellStyle.Rounded, round);
                // Above 100, the cell shows both values, for example "100.00 (101.50)" with format
                // F2. Above 102 the cell also gets the error style.
                if (fDegree100 > 100)
                {
                    cell.ValueString = $"{ReportExt.Round(fDegree, round)} ({ReportExt.Round(fDegree100, round)})";
                    if (fDegree100 > 102)
                    {
                        cell.Style = CellStyle.StandartError;
                    }
                }
                recovery.AddCell(cell);
            }
            else
            {
                recovery.AddCell("-", "R");
            }
            emptyCells.ForEach(ec =>
            {
                recovery.AddCell(ec);
            });
            rs.Table.Add(recovery);

            var residue = new Cells()
            {
                new Cell(Resources.Astm5307Residue, "R")
            };
            if (isExistsHeavy)
            {
                // Unlike the other averages in this table, the residue average passes false as the
                // second argument.
                var fResidue = CombineHelper.AverageBySettings(heavyPackages, false, sp => sp.En15199_2_2020Result.Residue, 0);
                residue.Add(new Cell(fResidue, round));
            }
            else
            {
                residue.AddCell("-", "R");
            }
            emptyCells.ForEach(ec =>
            {
                residue.AddCell(ec);
            });
            rs.Table.Add(residue);

            return rs;
        }

    }
}
