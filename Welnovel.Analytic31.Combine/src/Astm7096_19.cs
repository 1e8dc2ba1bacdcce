/*
 * Computes simulated-distillation results for sample chromatograms and for standard chromatograms
 * used for standard control, and assembles them into a report section. Astm7096_19 and Astm7096_25
 * share ComposeReportSection and the Astm7096Config parameter list, and they differ only in their
 * Id. ComposeReportSection selects chromatograms and returns early when there is nothing to
 * calculate. Otherwise it runs CalculationRoutine through DistillationHandleError, with the inputs
 * packed into an object array. The routine calculates standards first, then samples, with one
 * shared calculator. It then adds subsections in a fixed order and stops early when there are no
 * samples, when there are sample messages or when there are no results.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations 
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class Astm7096_19
    {
        #region Const

        public const string Id = "Astm7096_19";
        public const int Version = 11;

        #endregion

        /// <summary>
        /// Thirteen rows in ascending Off order, from 0.5 to 99.5, each with K = 0 and a constant
        /// B. The table is used only by the repeatability subsection at the end of
        /// CalculationRoutine.
        /// </summary>
        private static readonly DistRepeatability[] Astm7096Repeatability =
        {
            new DistRepeatability { Off = 0.5, K = 0, B = 0.2 },
            new DistRepeatability { Off = 5, K = 0, B = 0.8 },
            new DistRepeatability { Off = 10, K = 0, B = 0.5 },
            new DistRepeatability { Off = 20, K = 0, B = 0.7 },
            new DistRepeatability { Off = 30, K = 0, B = 0.6 },
            new DistRepeatability { Off = 40, K = 0, B = 1.9 },
            new DistRepeatability { Off = 50, K = 0, B = 1.1 },
            new DistRepeatability { Off = 60, K = 0, B = 0.5 },
            new DistRepeatability { Off = 70, K = 0, B = 1.6 },
            new DistRepeatability { Off = 80, K = 0, B = 0.9 },
            new DistRepeatability { Off = 90, K = 0, B = 1.5 },
            new DistRepeatability { Off = 95, K = 0, B = 2.1 },
            new DistRepeatability { Off = 99.5, K = 0, B = 2.8 },
        };

        public static CalculationSettings DefaultSettings()
        {
            // The parameters are copied from Astm7096Config.DefaultParameters, the same list
            // Astm7096_25 uses, so a parameter change there affects both calculations.
            var settings = new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm7096Config.DefaultParameters())
            };

            return settings;
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            return ComposeReportSection(data, settings, Id, calcName);
        }

        /// <summary>
        /// The id argument lets Astm7096_25 reuse this body. It becomes the section Id and is also
        /// passed on for the config and the reference lookup.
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

            // Keeps chromatograms with a non-zero number whose CalcType.Id is null or differs from
            // "SimDisStandard". This is a deferred LINQ query, so each Count() and each loop over
            // it, including those in CalculationRoutine, evaluates it again.
            var chromsToCalc = data.Package.AllChromatograms
                .Where(ch => ch.Number != 0 && (ch.CalcType.Id == null || ch.CalcType.Id != "SimDisStandard"));
            var hasChromsToCalc = chromsToCalc.Count() > 0;
            // Standards come from the chromatograms listed in the
            // "DistillationStandardChromatograms" parameter, separately from the samples above.
            var standards = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, calcName, "DistillationStandardChromatograms");
            var hasStandardToCalc = standards.Count() > 0;
            // The section is empty only when both sets are empty. Standards alone still go on to
            // produce standard control.
            if (!hasChromsToCalc && !hasStandardToCalc)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // CalculationRoutine reads the array by index and casts each element. The order data,
            // settings, samples, standards, section, id, name must stay in step with those casts.
            DistillationCommonFunctions.DistillationHandleError(reportSection,
                CalculationRoutine, new object[] { data, settings, chromsToCalc, standards, reportSection, id, calcName });

            // Errors are appended with the flag false, after everything the routine added.
            CombineHelper.AddErrors2ReportSection(data, calcName, reportSection, false);
            return reportSection;
        }

        /// <summary>
        /// Returns only the sample results. Standard results are used for the standard-control
        /// subsections and are not returned.
        /// </summary>
        private static List<DistillationPackageResult> CalculationRoutine(object[] args)
        {
            var data = (CombineData)args[0];
            var settings = (CombineSettings)args[1];
            var chromsToCalc = (IEnumerable<Chromatogram>)args[2];
            var hasChromsToCalc = chromsToCalc.Count() > 0;
            var standards = (IEnumerable<Chromatogram>)args[3];
            var reportSection = (ReportSection)args[4];
            var id = (string)args[5];
            var calcName = (string)args[6];

            // Components are loaded for this id and calculation name, and each one is switched to
            // the AbsDC absolute check before the shared calculator is built from them.
            List<DistComponent> components = DistillationCommonFunctions.GetDistillationComponents(settings, id, calcName, 20d, 25d);
            components.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));

            Astm7096Config config = new Astm7096Config(settings, id, calcName);
            DistillationBaseCalculator calculator = new DistillationBaseCalculator(components, config);

            List<DistillationPackageResult> standardPackageResults = new List<DistillationPackageResult>();
            List<string> standardControCalcMessages = new List<string>();

            foreach (Chromatogram chromatogram in standards)
            {
                int chromatogramNumber = chromatogram.Number;
                // Each standard starts from the configured normalization detector id, which the
                // fractions process below may override.
                var normIdentificator = config.NormDetectorId;

                //presense of a filter of normalization of distillation
                var tempProcessMarker = chromatogram.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                // When the standard carries the fractions process, a non-empty ChannelName extra
                // replaces the configured id. A missing extra or value gives "" and leaves the
                // configured id in place.
                if (tempProcessMarker != null)
                {
                    var tempNormIdentificator = tempProcessMarker.Extras.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";

                    if (!string.IsNullOrEmpty(tempNormIdentificator))
                    {
                        normIdentificator = tempNormIdentificator;
                    }
                }

                var normIdentificatorChannel = CombineBase.FindChannel(chromatogram.Channels, normIdentificator);
                if (normIdentificatorChannel == null)
                {
                    // The fallback depends on the process. Without it, the first integrable
                    // channel is used. With it, the override name did not match, so the configured
                    // id is tried instead.
                    if (tempProcessMarker == null)
                    {
                        normIdentificatorChannel = chromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable);
                    }
                    else
                    {
                        normIdentificatorChannel = CombineBase.FindChannel(chromatogram.Channels, config.NormDetectorId);
                    }
                }

                if (normIdentificatorChannel == null)
                {
                    // A standard with no usable channel adds a message prefixed with "#" and its
                    // number, then is skipped, and the other standards still run.
                    var message = $"#{chromatogramNumber} {Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}";
                    standardControCalcMessages.Add(message);
                    continue;
                }

                // A standard's channel is always the normalization channel (name and flag set), not
                // a hydrocarbon-composition one, whatever the sample settings say.
                var channel = new DistillationChannel(normIdentificatorChannel, chromatogramNumber, true, true, false);
                // The package label is "#" plus the chromatogram number, matching the prefix used
                // in the messages.
                var package = new DistillationPackage($"#{chromatogramNumber}", channel);
                // Standards always use 100 % normalization and no custom fractions, unlike the
                // samples below.
                var result = calculator.CalculateDistillation(package, false, 100, false, out var standardMessages);
                // Unlike the samples, a standard's messages do not block it: any non-null result
                // is kept.
                standardControCalcMessages.AddRange(standardMessages);
                if (result != null)
                {
                    standardPackageResults.Add(result);
                }
            }

            var packageResults = new List<DistillationPackageResult>();
            var calculationMessages = new List<string>();
            foreach (Chromatogram chromatogram in chromsToCalc)
            {
                // Samples always use the configured detector id, with no per-chromatogram
                // override.
                var normIdentificator = config.NormDetectorId;
                var package = DistillationCommonFunctions.MakePackage(chromatogram, normIdentificator, out var packageMessages);
                calculationMessages.AddRange(packageMessages);

                // calculationMessages accumulates across chromatograms. Once any message exists,
                // later samples are not calculated. For example, if sample 1 succeeds and sample 2
                // reports a package message, sample 3 is skipped.
                if (package != null && calculationMessages.Count < 1)
                {
                    // Custom temperature fractions are calculated when the settings list any; the
                    // norm percent comes from the settings.
                    var result = calculator.CalculateDistillation(package,
                        config.CustomTemperatureFractions.Count() > 0,
                        config.NormPercent, false, out var messages);

                    calculationMessages.AddRange(messages);
                    // A result is kept only when this call produced no messages of its own.
                    if (result != null && messages.Count < 1)
                    {
                        packageResults.Add(result);
                    }
                }
            }

            // The builder decides from the config's report-section selector which optional
            // subsections appear.
            var builder = new DistillationBaseReportBuilder(config);

            if (builder.IsIncludeSubSection("CommonSettings"))
            {
                reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, calcName));
            }

            // The chromatogram info subsection is always added, even on the early returns below,
            // and it receives the sample messages.
            reportSection.AddSubSection(builder.GetAnalysisAndStandardChromatogramsInfo(chromsToCalc, standards, calculationMessages));

            if (builder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
            {
                // Standard control is built from whatever standard results exist, possibly none.
                // The reference here is looked up with the calculation name.
                var rndResult = new DistillationCommonResult(standardPackageResults);
                var reference = CombineHelper.GetReference(settings.Calculations, id, calcName);
                builder.StandardControl(rndResult, reference, config, standardControCalcMessages, false)
                    .ForEach(s => reportSection.AddSubSection(s));
            }

            // OFF for analysis
            if (!hasChromsToCalc)
            {
                // With no samples, the routine adds a warning note keyed by the calculation name
                // and returns after the settings, info and standard-control subsections.
                CombineBase.AddNote(data, NoteType.Warning, $"{calcName}HasNotAnalysisChromatograms", Resources.Gost32918NoChromatogramsToCalculation);
                return packageResults;
            }

            // Any sample message stops the report here. Those messages were already passed to the
            // info subsection.
            if (calculationMessages.Count > 0)
            {
                return packageResults;
            }

            // The result is empty.The rest of the report does not pile up
            if (packageResults.Count < 1)
            {
                // Samples existed but none produced a result, so only a warning note is added.
                CombineBase.AddNote(data, NoteType.Warning, $"{calcName}HasNotAnalysisData", Resources.DistillationErrorDataEmpty);
                return packageResults;
            }

            // All sample results are merged into one common result, which feeds every remaining
            // subsection.
            var distRndResult = new DistillationCommonResult(packageResults);

            foreach (var s in builder.MakeReportSubSections(distRndResult, config, null))
            {
                reportSection.AddSubSection(s);
            }

            if (builder.IsIncludeSubSection("CommonRepeatability"))
            {
                // The repeatability subsection compares the results against the
                // Astm7096Repeatability table.
                reportSection.AddSubSection(builder.ReportOffsRepeatability(distRndResult, config, Astm7096Repeatability, false));
            }

            if (builder.IsIncludeSubSection("DistillationChartRepeatability"))
            {
                reportSection.AddSubSection(builder.ReportOffsDiagram(distRndResult, config));
            }

            // The peak information subsections are added last, after the repeatability table and
            // its chart.
            foreach (var d in builder.PeaksInfo(distRndResult, config))
            {
                reportSection.AddSubSection(d);
            }

            return packageResults;
        }
    }

    /// <summary>
    /// Extends the base distillation config with the normalization detector id used for channel
    /// lookup in CalculationRoutine.
    /// </summary>
    public class Astm7096Config : DistillationConfigBase
    {
        public string NormDetectorId { get; }

        public Astm7096Config(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id, calcName)
        {
            // The value is read from the "DistillationNormDetector" parameter, and the resource
            // default is used when it is absent.
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(CalculationSettings.Parameters,
                "DistillationNormDetector", Resources.DistillationNormDetectorDefault);
        }

        /// <summary>
        /// The name passed to ParamNormalizationDetectorId must match the key read in the
        /// constructor, or the configured detector would never be picked up. The report-section
        /// selector is the only entry built locally; every other entry comes from the shared
        /// defaults.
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
            };
        }

        /// <summary>
        /// The list includes the four keys that CalculationRoutine checks with IsIncludeSubSection:
        /// "CommonSettings", "DistillationReportSections_StandardControl", "CommonRepeatability"
        /// and "DistillationChartRepeatability". The default value is "CommonReportShowAll".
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
                Action = ActionId.ReportSectionsSelector,
                IsLock = true
            };
        }
    }

    /// <summary>
    /// Uses the same parameters and the same report composition as Astm7096_19, under its own Id.
    /// </summary>
    public class Astm7096_25
    {
        public const string Id = "Astm7096_25";
        public const int Version = 11;

        public static CalculationSettings DefaultSettings()
        {
            var settings = new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm7096Config.DefaultParameters())  
            };

            return settings;
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Passes this class's Id, so the section, config and reference are resolved for this
            // calculation rather than for Astm7096_19.
            return Astm7096_19.ComposeReportSection(data, settings, Id, calcName);
        }
    }
}
