/*
 * Builds the simulated-distillation report section for two calculation ids that share one
 * pipeline, and also holds plain data types and a hydrocarbon formula check used by composition
 * calculations. ComposeReportSection picks analysis and standard chromatograms and returns an
 * empty section when there are neither. Otherwise it runs CalculationRoutine through an
 * error-handling wrapper, which receives its inputs as an object array in a fixed order.
 * CalculationRoutine calculates the standards first and then the analyses with one shared
 * Astm2887Config and calculator, and adds the subsections allowed by the report-sections parameter
 * that Astm2887Config.DefaultParameters defines. CalcCorrelations turns a percent–temperature
 * curve into correlated temperatures at fixed percent points.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.Reference;


namespace Welnovel.Analytic31.Combine.Calculations
{

    /// <summary>
    /// Extension helper for snapping a double to a grid of integer steps.
    /// </summary>
    static class RoundHelper
    {

        /// <summary>
        /// Rounds to the nearest multiple of precision, not upward: 17.3 with precision 5 gives
        /// 17.3/5 = 3.46, which rounds to 3, so the result is 15. Math.Round uses
        /// round-half-to-even by default, so 12.5 with precision 5 gives 2.5, then 2, then 10. A
        /// precision of 0 makes the division yield infinity or NaN, so the result is NaN.
        /// </summary>
        public static double RoundUp(this double value, int precision)
        {
            return Math.Round(value / precision) * precision;
        }
    }


    /// <summary>
    /// Field-only bag of options with no behaviour of its own; every field starts at its type
    /// default until a caller sets it.
    /// </summary>
    public class Astm2598Settings
    {
        public Astm2598ConcentrationType ConcType;
        public ConcUnit ConcUnit;
        public string Round;
        public bool RoundInput;
        public bool ShowUnsaturated;
        public bool ShowUnsaturatedComposition;
        public bool RoundPartialPressure;
        public bool IgnoreComponents;
        public string RefFile;
        public ReferencePackage Reference;
        public bool MaxConcCorrection;
    }

    /// <summary>
    /// Result holder that keeps the vapor pressure both rounded and not rounded, so that later
    /// arithmetic can use the exact value while the report shows the rounded one.
    /// </summary>
    public class CalcResult
    {
        public double VaporPressure
        {
            get;
            set;
        }

        public double VaporPressureNotRounded
        {
            get;
            set;
        }

        public double VaporPressurePsi
        {
            get;
            set;
        }

        public double RelativeDensity
        {
            get;
            set;
        }

        public double OctaneNumber
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One report row per peak that carries each concentration twice, as display text and as a
    /// number. Nothing here keeps the text and the number in step, so whoever fills the row must
    /// set both.
    /// </summary>
    public class ResultPeaksLiqGasMolarMass
    {
        public string Name
        {
            get;
            set;
        }

        public string LiqConcentration
        {
            get;
            set;
        }

        public string GasConcentration
        {
            get;
            set;
        }

        public string MolarConcentration
        {
            get;
            set;
        }

        public string MassConcentration
        {
            get;
            set;
        }

        public double LiqConcentrationDouble
        {
            get;
            set;
        }

        public double GasConcentrationDouble
        {
            get;
            set;
        }

        public double MolarConcentrationDouble
        {
            get;
            set;
        }

        public double MassConcentrationDouble
        {
            get;
            set;
        }

        public bool IsUnsaturated
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Per-component record: one input concentration alongside its mass, molar, liquid-volume and
    /// gas-volume forms, each as a part and as a percent, plus physical constants and a lazily
    /// computed unsaturation flag.
    /// </summary>
    public class Component1
    {
        public string Name
        {
            get;
            set;
        }

        public string Formula
        {
            get;
            set;
        }

        public double InputConcentration
        {
            get;
            set;
        }

        public double MassPartConcentration { get; set; }
        public double MassPercentsConcentration { get; set; }

        public double MolarPartConcentration
        {
            get;
            set;
        }

        public double MolarPercentsConcentration { get; set; }
        public double LiquidVolumePartConcentration { get; set; }
        public double LiquidVolumePercentsConcentration { get; set; }
        public double GasVolumePartConcentration { get; set; }
        public double GasVolumePercentsConcentration { get; set; }

        public double MolarMass { get; set; }

        /// <summary>
        /// The three physical constants start as NaN rather than 0, so a component whose value was
        /// never set makes any sum or product it enters NaN instead of silently adding zero.
        /// </summary>
        private double _relativeDensity = Double.NaN;
        private double _vaporPressureFactor = Double.NaN;
        private double _octaneNumber = Double.NaN;

        public double RelativeDensity
        {
            get => _relativeDensity;
            set => _relativeDensity = value;
        }

        public double VaporPressureFactor
        {
            get => _vaporPressureFactor;
            set => _vaporPressureFactor = value;
        }

        public double OctaneNumber
        {
            get => _octaneNumber;
            set => _octaneNumber = value;
        }

        /// <summary>
        /// Read-only and computed from Formula on first access, then cached in _isUnsaturated.
        /// Setting Formula after the first read does not change the cached answer.
        /// </summary>
        public bool IsUnsaturated
        {
            get
            {
                // The nullable backing field tells "not computed yet" (null) apart from a computed
                // false.
                if (_isUnsaturated == null)
                {
                    _isUnsaturated = IsUnsaturatedComponent(Formula);
                }

                return _isUnsaturated.GetValueOrDefault();
            }
        }

        private bool? _isUnsaturated;

        /// <summary>
        /// Returns true only for a pure hydrocarbon with fewer hydrogens than a saturated chain of
        /// the same carbon count.
        /// </summary>
        private static bool IsUnsaturatedComponent(string formula)
        {
            // A missing or empty formula counts as saturated instead of being passed to the
            // parser.
            if (formula == null ||
                formula == "") return false;

            // The parse result is used as a map from element symbol to atom count.
            var d = FormulaParser.Parse(formula, PeriodicTable.Instance);
            // Any element other than carbon or hydrogen, such as O in C2H6O, makes the component
            // not a hydrocarbon, so it is reported as not unsaturated.
            if (d.Keys.Any(k => string.Equals(k, "H",
                                            StringComparison.InvariantCultureIgnoreCase) == false
                                  && string.Equals(k, "C",
                                      StringComparison.InvariantCultureIgnoreCase) == false)) return false;
            // Both elements must be present: a formula with only carbon, or only hydrogen, returns
            // false.
            if (!d.TryGetValue("H", out var h)) return false;
            if (!d.TryGetValue("C", out var c)) return false;
            // 2C+2 is the hydrogen count of a saturated chain. C2H4 gives 4 < 6, so it is true;
            // C2H6 gives 6 < 6, so it is false; CH4 gives 4 < 4, so it is false; C6H6 gives 6 <
            // 14, so it is true.
            return h < 2 * c + 2;
        }

    }

    /// <summary>
    /// Calculation entry point for one distillation id; the report logic lives here and Astm2887_24
    /// reuses it.
    /// </summary>
    public class Astm2887_22
    {

        public const string Id = "Astm2887_22";
        public const int Version = 13;
        /// <summary>
        /// Second identifier that DefaultSettings lists in Ids next to Id, so one settings object
        /// answers to both names.
        /// </summary>
        public const string Gost56720_2015_A = "Gost56720_2015_A";


        /// <summary>
        /// Builds fresh, active and enabled settings whose parameter list comes from
        /// Astm2887Config, so both calculation ids start from the same parameter set.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var result = new CalculationSettings
            {
                Id = Id,
                Ids = new[] { Id, Gost56720_2015_A },
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm2887Config.DefaultParameters())
            };
            return result;
        }

        /// <summary>
        /// Composes the report under this class's own Id.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            return ComposeReportSection(data, settings, Id, calcName);
        }

        /// <summary>
        /// The id argument, not a constant, is what reaches the component, config and reference
        /// lookups inside CalculationRoutine. That is how Astm2887_24 gets a report built with its
        /// own settings.
        /// </summary>
        public static ReportSection ComposeReportSection(CombineData data, CombineSettings settings, string id, string calcName)
        {
            var section = new ReportSection
            {
                Id = id,
                Name = CombineHelper.GetName(calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };
            // Analysis chromatograms are those with a nonzero Number whose calc type is not the
            // SimDis standard; a null calc-type Id counts as analysis. The query is deferred, so
            // each Count() or foreach over anCh runs the filter again.
            var anCh = data.Package.AllChromatograms.Where(ch => (ch.Number != 0 &&
                                                                 (ch.CalcType.Id == null ||
                                                                  ch.CalcType.Id != "SimDisStandard")));
            // hasAc is only used here for the early exit; CalculationRoutine works out its own
            // value from the same query.
            var hasAc = anCh.Count() > 0;
            // Standards come from the calculation's own additional-chromatogram setting, not from
            // the Number filter above.
            var stCh = CombineBase.GetAdditionalChromatograms(
                settings.Calculations, data, calcName, "DistillationStandardChromatograms");
            var hasStandards = stCh.Count() > 0;
            // Only when both sets are empty is there nothing to calculate: the section comes back
            // with a message and the routine never runs.
            if (!(hasAc || hasStandards))
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            // Argument order in this array must match the indexed casts at the top of
            // CalculationRoutine; reordering either side breaks the casts at run time.
            DistillationCommonFunctions.DistillationHandleError(
               section,
               CalculationRoutine,
               new object[] { data, settings, anCh, stCh, section, id, calcName });
            // Errors collected under calcName are appended after the routine has run, so notes it
            // added also appear in this section.
            CombineHelper.AddErrors2ReportSection(data, calcName, section, false);

            return section;
        }

        /// <summary>
        /// Runs standards, then analyses, and fills the section passed in args[4] with subsections.
        /// It returns the analysis results, which is an empty list whenever the analysis stage
        /// stopped early.
        /// </summary>
        private static List<DistillationPackageResult> CalculationRoutine(object[] args)
        {
            // Unpacks arguments by position, matching the array built in ComposeReportSection.
            var data = (CombineData)args[0];
            var settings = (CombineSettings)args[1];
            var anCh = (IEnumerable<Chromatogram.Model.Chromatogram>)args[2];
            var hasAc = anCh.Count() > 0;
            var stCh = (IEnumerable<Chromatogram.Model.Chromatogram>)args[3];
            var section = (ReportSection)args[4];
            var id = (string)args[5];
            var calcName = (string)args[6];
            // Loads the distillation components for this id and calculation; both calculators
            // below share this one list.
            var components = DistillationCommonFunctions.GetDistillationComponents(settings, id, calcName,
                20, 25);

            // Every component is switched to the AbsDC absolute type before the calculator is
            // built over the list.
            components.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
            // One config and one calculator serve both the standard loop and the analysis loop, so
            // both use the same parameters and components.
            var config = new Astm2887Config(settings, id, calcName);
            var calculator = new DistillationBaseCalculator(components, config);
            var stResults = new List<DistillationPackageResult>();
            var allMessages = new List<string>();
            // Each standard is calculated alone; a failure only adds a message and moves on to the
            // next chromatogram.
            foreach (var ch in stCh)
            {
                var number = ch.Number;
                // The normalization channel name defaults to the configured detector id.
                var norm = config.NormDetectorId;
                // A chromatogram carrying the fractions process may name its own channel through
                // the ChannelName extra, which replaces the default when it is non-empty.
                var proc = ch.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                if (proc != null)
                {
                    var n = proc.Extras.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";
                    if (!String.IsNullOrEmpty(n)) norm = n;
                }

                // Searches by the chosen name first. If that fails and the fractions process
                // exists, it takes the first integrable channel; if there is no such process, it
                // searches again by the configured detector id.
                var channel = CombineBase.FindChannel(ch.Channels, norm) ?? (proc != null
                    ? ch.Channels.FirstOrDefault(ch1 => ch1.IsIntegrable)
                    : CombineBase.FindChannel(ch.Channels, config.NormDetectorId));
                // With no channel found, the standard is skipped, and a message tagged with its
                // number goes into allMessages for the standard-control subsection.
                if (channel == null)
                {
                    var m = $"#{number} {Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}";
                    allMessages.Add(m);
                    continue;
                }
                // Wraps the channel for the distillation calculator; the package label "#number"
                // matches the prefix used in messages.
                var distChannel = new DistillationChannel(channel, number, true,
                            true, false);
                var package = new DistillationPackage($"#{number}", distChannel);
                // Standards are calculated with fixed flags and 100 instead of the configured
                // NormPercent. Their messages always go into allMessages, but only a non-null
                // result is kept.
                var stRes = calculator.CalculateDistillation(package, false, 100,
                            false, out List<string> messages);
                allMessages.AddRange(messages);
                if (stRes != null)
                    stResults.Add(stRes);
            }

            var anResults = new List<DistillationPackageResult>();
            var dataMessages = new List<string>();
            // Analysis chromatograms go into a separate result list and a separate message list
            // from the standards.
            foreach (var ch in anCh)
            {
                // MakePackage looks up the channel by the configured detector id only, with no
                // per-chromatogram override like the standards have.
                var package = DistillationCommonFunctions.MakePackage(ch,
                    config.NormDetectorId, out List<string> messages);
                dataMessages.AddRange(messages);
                // dataMessages accumulates across chromatograms. Once any chromatogram has
                // produced a message, every later chromatogram is skipped, even one with a valid
                // package.
                if (package != null && dataMessages.Count() < 1)
                {
                    // Custom temperature fractions are requested only when the config defines at
                    // least one, and normalization uses the configured NormPercent.
                    var anRes = calculator.CalculateDistillation(package, config.CustomTemperatureFractions.Count() > 0,
                            config.NormPercent, false, out List<string> aMessages);
                    dataMessages.AddRange(aMessages);
                    // A result is kept only if this chromatogram's own calculation produced no
                    // messages.
                    if (anRes != null && aMessages.Count() < 1)
                        anResults.Add(anRes);
                }
            }
            // The report builder decides which optional subsections appear, through
            // IsIncludeSubSection and the section keys listed in ParamReportSectionsSelector.
            var reportBuilder = new DistillationBaseReportBuilder(config);
            // These section keys must match strings in ParamReportSectionsSelector; renaming one
            // on only one side silently hides that subsection.
            if (reportBuilder.IsIncludeSubSection("CommonSettings"))
                section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, calcName));
            // Chromatogram info is always added and carries the analysis messages, so skipped
            // analyses are still explained when later sections are left out.
            section.AddSubSection(reportBuilder.GetAnalysisAndStandardChromatogramsInfo(anCh, stCh,
                dataMessages));

            // Standard control is reported even when stResults is empty, together with the
            // messages gathered from the standard loop.
            if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
            {
                DistillationCommonResult stRes = new DistillationCommonResult(stResults);
                var reference = CombineHelper.GetReference(settings.Calculations, id, calcName);
                reportBuilder.StandardControl(stRes, reference, config, allMessages, false)
                .ForEach(s => section.AddSubSection(s));
            }
            // The early returns below come after the chromatogram and standard subsections, so a
            // run with only standards still shows them.
            if (!hasAc)
            {
                CombineBase.AddNote(data, NoteType.ErrorWithoutCalculation, calcName + "HasNotAnalysisChromatograms",
                Resources.Gost32918NoChromatogramsToCalculation);
                return anResults;
            }

            // Analysis errors end the routine without a note, because the messages already appear
            // in the chromatogram info subsection.
            if (dataMessages.Count > 0) return anResults;
                
            // No errors but no results either (for example, every package was null) gets its own
            // note.
            if(anResults.Count() < 1)
            {
                CombineBase.AddNote(
                data,
                NoteType.ErrorWithoutCalculation,
                calcName + "HasNotAnalysisData",
                Resources.DistillationErrorDataEmpty);
                return anResults;
            }
            // All kept analysis results are combined into one object, which every result
            // subsection below reads.
            var commonResult = new DistillationCommonResult(anResults);

            // Main result subsections use the same reference lookup as standard control.
            foreach (ReportSubSection subSection in reportBuilder.MakeReportSubSections(commonResult, config,
                         CombineHelper.GetReference(settings.Calculations, id, calcName)))
                section.AddSubSection(subSection);
            // Repeatability uses the Astm2887Repeatability table below.
            if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
                section.AddSubSection(reportBuilder.ReportOffsRepeatability(commonResult, config, Astm2887Repeatability, false));
            if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
                section.AddSubSection(reportBuilder.ReportOffsDiagram(commonResult, config));
            // Peak info is added whenever results exist; no section key checks it here.
            foreach (ReportSubSection s in reportBuilder.PeaksInfo(commonResult, config))
                section.AddSubSection(s);
            // The returned list goes back to the error-handling wrapper that called this routine.
            return anResults;
        }

        /// <summary>
        /// Repeatability table with 21 rows, one per percent-off point: 0.5, then 5 to 95 in steps
        /// of 5, then 99.5. Only the 0.5 and 5.0 rows have a nonzero K. It is passed as is to
        /// ReportOffsRepeatability, which decides how Off, K and B are used.
        /// </summary>
        private static readonly DistRepeatability[] Astm2887Repeatability = new[]{new DistRepeatability { Off = 0.5, K = 0.011, B = 0.0},
                                                new DistRepeatability {
                                                        Off = 5.0,
                                                        K = 0.0032,
                                                        B = 0.32
                },
                new DistRepeatability {
Off = 10.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 15.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 20.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 25.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 30.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 35.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 40.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 45.0,
K = 0.0,
B = 0.8
},
new DistRepeatability {
Off = 50.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 55.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 60.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 65.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 70.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 75.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 80.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 85.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 90.0,
K = 0.0,
B = 1.0
},
new DistRepeatability {
Off = 95.0,
K = 0.0,
B = 1.2
},
new DistRepeatability {
Off = 99.5,
K = 0.0,
B = 3.2
}
};

        /// <summary>
        /// Returns 11 correlation points, at 0.5, 5, 10, 20, 30, 50, 70, 80, 90, 95 and 99.5
        /// percent. Each point holds the curve temperature and two correlated temperatures.
        /// </summary>
        public static IEnumerable<Correlation> CalcCorrelations(IEnumerable<TempPercentPair> temperaturePercents)
        {

            // The curve is keyed by percent with temperature as value, so Time2Value below reads a
            // temperature at a given percent.
            var lin = new LinearChange(temperaturePercents
                .Select(a => new KeyValuePair<double, double>(a.Percent, a.Temperature)));

            // Each correlated point is k0 plus three weighted neighbour temperatures. For 50
            // percent with t030 = 200, t050 = 250 and t070 = 300: 6.3753 + 0.07763·200 +
            // 0.68984·250 + 0.18302·300 ≈ 249.27. C2F converts Celsius to Fahrenheit, for example
            // 100 → 212.
            double CorrelationFunc(double k0, double k1, double k2, double k3,
                double t1, double t2, double t3)
                => k0 + k1 * t1 + k2 * t2 + k3 * t3;
            //https://ru.wikipedia.org/wiki/%D0%93%D1%80%D0%B0%D0%B4%D1%83%D1%81_%D0%A6%D0%B5%D0%BB%D1%8C%D1%81%D0%B8%D1%8F
            double C2F(double temperatureC) => temperatureC * 1.8 + 32;
            // Temperatures are read once at each percent that any formula below needs.
            var t005 = lin.Time2Value(0.5);
            var t05 = lin.Time2Value(5.0);
            var t010 = lin.Time2Value(10);
            var t020 = lin.Time2Value(20);
            var t030 = lin.Time2Value(30);
            var t050 = lin.Time2Value(50);
            var t070 = lin.Time2Value(70);
            var t080 = lin.Time2Value(80);
            var t090 = lin.Time2Value(90);
            var t095 = lin.Time2Value(95);
            var t0995 = lin.Time2Value(99.5);
            // Fahrenheit copies feed only the Stp577 formulas; no f05 is computed because no
            // Stp577 formula uses the 5 percent temperature.
            var f005 = C2F(t005);
            var f010 = C2F(t010);
            var f020 = C2F(t020);
            var f030 = C2F(t030);
            var f050 = C2F(t050);
            var f070 = C2F(t070);
            var f080 = C2F(t080);
            var f090 = C2F(t090);
            var f095 = C2F(t095);
            var f0995 = C2F(t0995);

            // Astm2887 values are computed from Celsius temperatures. Stp577 values are computed
            // from the Fahrenheit values and are not converted back here. The 5 and 95 percent
            // points have no Stp577 formula and hold NaN.
            return new Correlation[]
            {
                new Correlation
                {
                    // Most points take the percents just before, at and after their own; the 0.5
                    // percent point uses 0.5, 5 and 10, and both 95 and 99.5 use 90, 95 and 99.5.
                    Percent = 0.5,
                    Temperature = t005,
                    TemperatureStp577 = 46.566 + 0.58289 * f010 + 0.34795 * f005,
                    TemperatureAstm2887 = CorrelationFunc(
                        25.351, 0.32216, 0.71187, -0.04221,
                        t005, t05,  t010)
                },
                new Correlation
                {
                    Percent = 5.0,
                    Temperature = t05,
                    TemperatureAstm2887 = CorrelationFunc(
                        18.822, 0.06602, 0.15803, 0.77898,
                        t005, t05,  t010),
                    TemperatureStp577 = Double.NaN
                },

                new Correlation
                {
                    Percent = 10,
                    Temperature = t010,
                    TemperatureStp577 = 33.308 + 0.61562 * f010 + 0.3511 * f020,
                    TemperatureAstm2887 = CorrelationFunc(
                        15.173, 0.20149, 0.30606, 0.48227,
                        t05, t010,  t020),
                },
                new Correlation
                {
                    Percent = 20,
                    Temperature = t020,
                    TemperatureAstm2887 = CorrelationFunc(
                        13.141, 0.22677, 0.29042, 0.46023,
                        t010, t020,  t030),
                    TemperatureStp577 = 22.411 + 0.48903 * f030 + 0.27528 * f020 + 0.21713 * f010
                },
                new Correlation
                {
                    Percent = 30,
                    Temperature = t030,
                    TemperatureStp577 = 14.431 + 0.47035 * f030 + 0.28369 * f020 + 0.22784 * f050,
                    TemperatureAstm2887 = CorrelationFunc(
                        5.7766, 0.37218, 0.30313, 0.31118,
                        t020, t030,  t050),
                },
                new Correlation
                {
                    Percent = 50,
                    Temperature = t050,
                    TemperatureStp577 = 4.876 + 0.97597 * f050,
                    TemperatureAstm2887 = CorrelationFunc(
                        6.3753, 0.07763, 0.68984, 0.18302,
                        t030, t050,  t070),
                },

                new Correlation
                {
                     Percent = 70,
                     Temperature = t070,
                     TemperatureAstm2887 = CorrelationFunc(
                         -2.8437, 0.16366, 0.42102, 0.38252,
                            t050, t070,  t080),
                     TemperatureStp577 = 0.911 + 0.51975 * f080 + 0.3326 * f070 + 0.10159 * f030,
                },
                new Correlation
                {
                    Percent = 80,
                    Temperature = t080,
                    TemperatureStp577 =0.279 + 0.75936 * f080 + 0.28333 * f095 - 0.09975 * f0995,
                    TemperatureAstm2887 = CorrelationFunc(
                        -0.21536, 0.25614, 0.40925, 0.27995,
                        t070, t080,  t090),
                },
                new Correlation
                {
                    Percent = 90,
                    Temperature = t090,
                    TemperatureAstm2887 = CorrelationFunc(
                        0.09966, 0.24335, 0.32051, 0.37357,
                        t080, t090,  t095),
                    TemperatureStp577 = -1.973 + 0.61459 * f090 + 0.31909 * f095
                },

                new Correlation
                {
                    Percent = 95,
                    Temperature = t095,
                    TemperatureAstm2887 = CorrelationFunc(
                        0.8988, -0.0979, 1.03816, -0.00894,
                        t090, t095,  t0995),
                    TemperatureStp577 = Double.NaN,
    },
                new Correlation
                {
                    Percent = 99.5,
                    Temperature = t0995,
                    TemperatureStp577 = 34.179 + 1.14826 * f095 - 0.59208 * f090 + 0.31542 * f0995,
                    TemperatureAstm2887 = CorrelationFunc(
                        19.444, -0.38161, 1.08571, 0.17729,
                        t090, t095,  t0995),
                }
            };
        }
    }

    /// <summary>
    /// Distillation config that adds the normalization detector id to the shared base settings.
    /// </summary>
    public class Astm2887Config : DistillationConfigBase
    {
        /// <summary>
        /// Read-only and fixed at construction, so a parameter change needs a new config instance.
        /// </summary>
        public string NormDetectorId { get; }

        public Astm2887Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            // Falls back to the resource default when the DistillationNormDetector parameter is
            // missing.
            this.NormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(
               CalculationSettings.Parameters,
               "DistillationNormDetector", Resources.DistillationNormDetectorDefault
               );
        }

        /// <summary>
        /// Parameter list for both calculation ids. It includes DistillationNormDetector, which the
        /// constructor reads, and the report-section selector, whose keys CalculationRoutine
        /// checks.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            var result = new List<Parameter>
            {
                DistillationDefaultParameters.ParamCommonReference(),
                DistillationDefaultParameters.ParamNormalizationDetectorId(
                    "DistillationNormDetector"),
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
            return result;
        }

        /// <summary>
        /// Report-section selector; its values are the keys passed to IsIncludeSubSection, and the
        /// default value CommonReportShowAll is not one of them.
        /// </summary>
        static Parameter ParamReportSectionsSelector()
        {
            var result = new Parameter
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
                Action = ActionId.ReDraw,
                IsLock = true
            };
            return result;

        }
    }

    /// <summary>
    /// Second calculation id with the same parameters and report pipeline as Astm2887_22, except
    /// that its settings list no alternate Ids.
    /// </summary>
    public class Astm2887_24
    {

        public const string Id = "Astm2887_24";
        public const int Version = 13;


        public static CalculationSettings DefaultSettings()
        {
            // Unlike Astm2887_22, Ids is not set here, so no alternate identifier is listed.
            var result = new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm2887Config.DefaultParameters())
            };
            return result;
        }
        /// <summary>
        /// Goes through the shared ComposeReportSection with this class's Id, so settings,
        /// components and reference are looked up under Astm2887_24.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            return Astm2887_22.ComposeReportSection(data, settings, Id, calcName);
        }
    }
}
