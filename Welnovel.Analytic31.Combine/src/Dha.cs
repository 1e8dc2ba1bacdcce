/*
 * Builds the report output for the Dha calculation from a package of chromatograms and a reference
 * handbook of components. GetReportSection creates the report section and records the calculation
 * name in the static _calcName field. CreateFinalObject rewrites the handbook's group names in
 * place and chooses which chromatograms to use. It computes each chromatogram and an averaged one,
 * builds the percentage, repeatability, boiling, octane and peak tables, and stores the result in
 * DhaOutputObject before returning it. GetGroup22 and GetCarHydrNumbers are helpers for group
 * names and element mass sums, and ShowSettings adds the settings subsection to a report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Controls.Common;
using System.Globalization;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations {
    public static partial class Dha {
        /// <summary>
        /// Identifier of this calculation, copied into the settings object that DefaultSettings
        /// returns.
        /// </summary>
        public const string Id = "Dha";
        public const int Version = 1;
        /// <summary>
        /// Keys for calculation parameters and chromatogram extras, matched by exact string
        /// comparison.
        /// </summary>
        public const string DhaNormalizationDetectPartConst = "DhaNormalizationDetectPart";
        public const string DhaAstm7900Const = "DhaAstm7900";
        public const string DhaCalibrationFactorConst = "DhaCalibrationFactor";
        public const string DhaOctaneNumForUnidentifiedConst = "DhaOctaneNumForUnidentified";
        public const string DhaToGroupCPlusConst = "DhaToGroupCPlus";
        public const string DhaGroupPlusConst = "DhaGroupPlus";
        public const string DhaOilDensityConst = "DhaOilDensity";
        public const string DetectorConst = "DhaDetector";
        public const string DhaMassFractionInternalStandardConst = "DhaMassFractionInternalStandard";
        public const string DhaReportTypeConst = "DhaReportType";
        public const string DhaDetailedReportSections = "DhaDetailedReportSections";
        /// <summary>
        /// Key of the chromatogram extra that holds the internal-standard mass; CreateFinalObject
        /// reads it for each chromatogram into the ConcMassInternalStandard315Col dictionary.
        /// </summary>
        public const string DhaInternalStandardMassHexenConst = "315InternalStandard";
        public const string DhaDensityCrudeOilConst = "315Density";
        public const string DhaAbsoluteConst = "315ResponceFactor";
        public const string RefFormula = "Formula";
        /// <summary>
        /// Calculation name from the most recent GetReportSection call; it is static, so it is
        /// shared by every caller of this class.
        /// </summary>
        private static string _calcName;
        /// <summary>
        /// English group names; GetGroup22 accepts these alongside other spellings and the resource
        /// strings.
        /// </summary>
        public const string GroupParaffins = "Paraffins";
        public const string GroupIsoparaffins = "Isoparaffins";
        public const string GroupOlefins = "Olefins";
        public const string GroupAromatics = "Aromatics";
        public const string GroupOxygenates = "Oxygenates";
        public const string GroupNaphtenes = "Naphtenes";

        /// <summary>
        /// Returns a new settings object on each call, with Version 19 and an empty, observable
        /// parameter collection.
        /// </summary>
        public static CalculationSettings DefaultSettings() {
            return new CalculationSettings {
                Id = Id,
                Version = 19,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Base.Parameter>()
            };
        }

        /// <summary>
        /// Returns null when the settings hold no Dha calculation. Returns a section with only a
        /// "not selected" message when the package's chromatogram number is 0. Otherwise returns a
        /// section holding just the errors that AddErrors2ReportSection collects for this
        /// calculation name.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName) {
            // Stored before the checks so the section name, page break and error lookup all use
            // this call's name.
            _calcName = calcName;
            if (!IsDhaCalcsExist(settings)) {
                return null;
            }
            var reportSection = new ReportSection {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = settings.Calculations.IsNewPage(_calcName),
                SubSections = new List<ReportSubSection>()
            };
            if (data.Package.Chromatogram.Number == 0) {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
            return reportSection;
        }

        /// <summary>
        /// Returns DhaOutputObject, built either from the full result tables or, after a failed
        /// check, from CreateOutputObjectFatalError with the last error text.
        /// </summary>
        public static ReportObjectDha CreateFinalObject(CombineData data, CombineSettings settings, DhaSettings settingsDha, ReferencePackage reference) {
            // Mutates the caller's reference package: each "Group" extra becomes the canonical
            // resource name from GetGroup22, so differently spelled groups fall together in the
            // later tables.
            foreach(var component in reference.Components) {
                foreach(var extra in component.Extras) {
                    if(extra.Name == "Group") {
                        extra.Value = GetGroup22(extra.Value);
                    }
                }
            }

            // The report header comes from the second chromatogram when there are several,
            // otherwise the first; with no chromatograms ToList()[0] throws.
            var chrom = new Welnovel.Chromatogram.Model.Chromatogram();

            //Берем пробу из нового хроматограммного пакета(как в других калькуляторах)
            chrom = ((data.Package.AllChromatograms).Count() > 1)
                        ? (data.Package.AllChromatograms).ToList()[1]
                        : (data.Package.AllChromatograms).ToList()[0];
            // Fields whose source is null become empty strings. The sampling date uses the
            // invariant culture, while analysis and calculation dates use the current culture's
            // short date pattern "d". Project comes from the first GroupsInfo entry.
            var mainchrom = new MainChrom {
                Protocol =
                    Controls.Common.Utils.IsNull(chrom.UserInfo.ProtocolNumber)
                        ? ""
                        : chrom.UserInfo.ProtocolNumber,
                Laboratory =
                    Controls.Common.Utils.IsNull(chrom.UserInfo.LaboratoryName)
                        ? ""
                        : chrom.UserInfo.LaboratoryName,
                Sample = Controls.Common.Utils.IsNull(chrom.Sample) ? "" : chrom.Sample.Name,
                SelectionDate =
                    Controls.Common.Utils.IsNull(chrom.Sample)
                        ? ""
                        : chrom.Sample.SamplingDate.ToString(CultureInfo.InvariantCulture),
                SelectionPlace = Controls.Common.Utils.IsNull(chrom.Sample) ? "" : chrom.Sample.SamplingPlace,
                AnalysisDate = chrom.AnalyseDate.ToString("d"),
                CalculateDate = DateTime.Now.ToString("d"),
                Operator = chrom.User,
                Comments = chrom.Comment,
                Program = (Program.Composition).ToString(),
                Project = settings.GroupsInfo.FirstOrDefault().Project
            };

            // Each later failed check overwrites errorText, so the last failure wins; for example,
            // an empty handbook with no usable chromatograms reports DhaNoChrom.
            var isError = false;
            var errorText = "";
            var barcodeOutMessageList = new List<string>();

            if (settingsDha.Refs.Components.Count == 0) {
                isError = true;
                errorText = Resources.DhaEmptyHandbook;
            }

            // True only when at least one of the four listed Astm7900/En15199_4 calculations and
            // at least one of the three listed Astm7169/En15199_3 calculations are active
            // together.
            var isOctaneEnable =
                settings.Calculations.Any(
                    c => (c.Id == "Astm7900_0_2018" || c.Id == "Astm7900_35_2018" || c.Id == "En15199_4_0_2015" || c.Id == "En15199_4_35_2015") && c.IsActive) &&
                settings.Calculations.Any(c => (c.Id == "Astm7169_18" || c.Id == "Astm7169_23" || c.Id == "En15199_3_2021") && c.IsActive);

            var chormsOctaneRon = new List<Chromatogram.Model.Chromatogram>();

            // With octane enabled, only chromatograms whose calculation type Id is "None" or
            // "SimDisDHA" are used; otherwise every chromatogram in the package is used.
            if (isOctaneEnable) {
                foreach (var ch in data.Package.AllChromatograms) {
                    if (ch.CalcType.Id == "None" || ch.CalcType.Id == "SimDisDHA") {
                        chormsOctaneRon.Add(ch);
                    }
                }
            }
            else {
                chormsOctaneRon = data.Package.AllChromatograms.ToList();
            }

            // Sorted by chromatogram number, so index 0 holds the lowest number and supplies
            // Chromatogram1Number, the base of the averaged chromatogram, and the peaks for
            // hydrocarbonToLastDigit.
            var chromatogramWrappers = chormsOctaneRon.Select(c => new DhaChromatogramWrapper(c, reference.Components, settingsDha))
            .OrderBy(ch => ch.Chromatogram.Number).ToArray();

            if (chromatogramWrappers.Length == 0) {
                isError = true;
                errorText = Resources.DhaNoChrom;
            }

            var barcodeMessage = "";
            // Any stops at the first wrapper for which CalcChromatogram returns false, so wrappers
            // after it are not computed here; with no wrappers Any is false and this block is
            // skipped. The hexen check inside runs only when Astm7900 is set, and a peak counts as
            // hexen by case-insensitive name or by handbook synonym.
            if (chromatogramWrappers.Any(chromatogramWrapper => !CalcChromatogram(chromatogramWrapper, settingsDha, reference, out barcodeMessage, false))) {
                var neadHexen = new List<double>();
                if (settingsDha.Astm7900) {
                    var hexenName = Resources.DhaHexenName;

                    foreach (var chrs in chormsOctaneRon) {
                        var peaksChrome = data.AllPeaks.Where(ch => ch.ChromNumber == chrs.Number);
                        if (settingsDha.Astm7900) {
                            var hex = peaksChrome.FirstOrDefault(p => String.Equals(p.Name, hexenName, StringComparison.InvariantCultureIgnoreCase) || reference.Components.IsSynonyms(p.Name, hexenName));
                            if (hex == null) {
                                neadHexen.Add(chrs.Number);
                            }
                        }
                    }
                    // The error text joins all missing numbers, for example "3, 5", while the
                    // barcode list gets one message per chromatogram number.
                    if (neadHexen.Count > 0) {
                        isError = true;
                        errorText =
                            string.Format(Resources.DhahexenMissing, string.Join(", ", neadHexen));
                        foreach (var nHex in neadHexen) {
                            barcodeOutMessageList.Add(string.Format(Resources.DhahexenMissing, nHex));
                        }
                    }
                }
            }

            if (!isError) {
                // The averaged wrapper takes the first chromatogram as its base together with all
                // wrappers, and is computed with the final flag true, unlike the per-chromatogram
                // calls above.
                var averageChromatogram = new DhaAverageChromatogramWrapper(chromatogramWrappers[0].Chromatogram, reference.Components, settingsDha, chromatogramWrappers);
                CalcChromatogram(averageChromatogram, settingsDha, reference, out barcodeMessage, true);
                var sortedAveragePeaks = averageChromatogram.Peaks.SortPeaks().ToArray();

                // Only peaks of the first chromatogram that have a handbook component count. Each
                // one adds MassPerc × (DBE + 1) / vapor pressure; for example MassPerc 10, DBE 0
                // and vapor pressure 2 add 5.
                var repeatedGroupedPeaksCount = 0;
                var hydrocarbonToLastDigit = 0.0;
                foreach (var peakWrapper in chromatogramWrappers[0].Peaks) {
                    if (peakWrapper != null && peakWrapper.Component != null) {
                        double vaporPressureHomologueSerie = CalcVaporPressure(peakWrapper.ComponentBoiling);
                        double rdhhHomologueSerie = CalcDbe(peakWrapper.Component.Formula);
                        hydrocarbonToLastDigit += (peakWrapper.MassPerc * (rdhhHomologueSerie + 1)) / vaporPressureHomologueSerie;

                        // A peak is unique unless another peak in the same list has the same
                        // non-empty name. Both members of a duplicated pair are counted, so two
                        // peaks named X add 2, and unnamed peaks stay unique.
                        peakWrapper.IsUnique =
                            !chromatogramWrappers[0].Peaks.Any(
                                p => p != peakWrapper && !string.IsNullOrEmpty(peakWrapper.Name) && p.Name == peakWrapper.Name);
                        if (!peakWrapper.IsUnique) {
                            repeatedGroupedPeaksCount++;
                        }
                    }
                }

                // Same duplicate-name count, on the sorted averaged peaks; a non-zero count adds
                // the repeated-peaks warning below.
                var repeatedRepeatabilityGroupPeaksCount = 0;
                foreach (var peakWrapper in sortedAveragePeaks) {
                    peakWrapper.IsUnique = !sortedAveragePeaks.Any(p => p != peakWrapper && !string.IsNullOrEmpty(peakWrapper.Name) && p.Name == peakWrapper.Name);
                    if (!peakWrapper.IsUnique) {
                        repeatedRepeatabilityGroupPeaksCount++;
                    }
                }

                // With several chromatograms, each chromatogram's sorted peaks are appended in
                // number order for the per-chromatogram tables; with one chromatogram the list
                // stays empty.
                var listDhaPeakWrapper = new List<DhaPeakWrapper>();
                if (chromatogramWrappers.Length > 1) {
                    foreach (var chromWrapper in chromatogramWrappers) {
                        foreach (var peakSevCh in chromWrapper.Peaks.SortPeaks().ToArray()) {
                            listDhaPeakWrapper.Add(peakSevCh);
                        }
                    }
                }
                // GroupedPeaks is set only for a single chromatogram, and Repeatability and
                // RepeatabilityGroupPeaks only for several. The GroupedPeaks null test further
                // down selects which table path runs.
                var dhaResults = new DhaResults {
                    Chromatogram = averageChromatogram,
                    GroupedPeaks = chromatogramWrappers.Length == 1 ? chromatogramWrappers[0].Peaks.SortPeaks().ToArray() : null,
                    GroupedPeaksSeveralChroms = chromatogramWrappers.Length == 1
                                                    ? chromatogramWrappers[0].Peaks.SortPeaks().ToArray()
                                                    : listDhaPeakWrapper.ToArray(),
                    RepeatedGroupedPeaksCount = repeatedGroupedPeaksCount,
                    Settings = settingsDha,
                    RepeatabilityGroupPeaks = chromatogramWrappers.Length > 1 ? sortedAveragePeaks : null,
                    RepeatedRepeatabilityGroupPeaksCount = repeatedRepeatabilityGroupPeaksCount,
                    Repeatability = chromatogramWrappers.Length > 1 ? new Repeatability(averageChromatogram, settingsDha.CalcId, settingsDha.Astm7900) : null,
                    Chromatogram1Number = chromatogramWrappers[0].Chromatogram.Number.ToString(),
                    Chromatogram2Number = chromatogramWrappers.Length > 1 ? chromatogramWrappers[1].Chromatogram.Number.ToString() : "-",
                    HydrocarbonContentInGasolineFraction = new HydrocarbonContentInGasolineFraction(averageChromatogram),
                    HydrocarbonRatios = new HydrocarbonRatios(averageChromatogram, settingsDha.Round),
                    Passports = chromatogramWrappers.Select(c => new ChromatogramPassport(c.Chromatogram))
                };

                var commonInfo = new CommonInformation();

                var additionalMessage = "";
                // The warning text joins resource strings with "|" separators and embeds the
                // count, for example "(3 " + Dhapieces + ")" for three peaks without a component.
                if (dhaResults.Chromatogram.PeaksWithoutComponentCount > 0) {
                    additionalMessage = Resources.DhaWarning + "|" + Resources.DhaThereAreComponents +
                                        " (" + dhaResults.Chromatogram.PeaksWithoutComponentCount + " " +
                                        Resources.Dhapieces + "), " + Resources.DhaMissingInTheHandBook + "|" +
                                        Resources.DhaNamesAreUnderlined + "|" + Resources.DhaCalcMayBeIncorrect;
                }

                var hydrocarbonKmetToLastDigitMessage = Resources.DhaKmetFormulaMessage;

                var additionalString = "";
                if (dhaResults.RepeatedRepeatabilityGroupPeaksCount > 0) {
                    additionalString = Resources.DhaWarning + "|";
                    additionalString += Resources.DhaRepeatedPeaksMessage + " (" +
                                        dhaResults.RepeatedRepeatabilityGroupPeaksCount + " " + Resources.Dhapieces + ").|" +
                                        Resources.DhaNamesAreUnderlined;
                }


                var resultChormsData = GetResultChroms(chormsOctaneRon);

                //add concentration hexen data
                var concentrationHexen = new Dictionary<string, double>();

                try {
                    foreach (var chrome in chormsOctaneRon) {
                        concentrationHexen.Add("#" + chrome.Number,
                            Convert.ToDouble(
                                chrome.Extras.Where(k => k.Key == DhaInternalStandardMassHexenConst).FirstOrDefault()
                                    .Value));
                    }
                }
                catch (Exception) {

                }
                if (concentrationHexen.Count > 0) {
                    commonInfo.ConcMassInternalStandard315Col = concentrationHexen;
                }

                // A single internal-standard value is shown only when it is positive.
                if (settingsDha.InternalStandardMassPercentsForEdit > 0.0) {
                    commonInfo.ConcMassInternalStandard = settingsDha.InternalStandardMassPercentsForEdit.ToString();
                }

                var missingGroups = "";

                var resultPercTables = new List<List<PercTable>>();

                //Если один хромотограмма то ...
                if (dhaResults.GroupedPeaks != null) {
                    resultPercTables = GetResultPercTables(dhaResults.GroupedPeaks, settingsDha.Round);
                }
                //...иначе
                else {
                    var chromatogramMassPercents = dhaResults.Chromatogram.MassPercents.Items.ToList().OrderBy(g => g.Group);
                    var chromatogramVolumePercents = dhaResults.Chromatogram.VolumePercents.Items.ToList().OrderBy(g => g.Group);
                    var chromatogramMolarPercents = dhaResults.Chromatogram.MolarPercents.Items.ToList().OrderBy(g => g.Group);
                    resultPercTables = GetResultPercTables(dhaResults.GroupedPeaksSeveralChroms, chromatogramMassPercents, chromatogramVolumePercents, chromatogramMolarPercents, settingsDha.Round);
                }

                var repTable = GetResultRepeatabilityTables(dhaResults, settingsDha.Round);
                // Called only for its effect on dhaResults; it returns nothing.
                EditHydrocarbonContentTable(dhaResults, settingsDha.Round);
                var oxygenate = GetResultOxygenatesTable(dhaResults, settingsDha.Round);
                var averageTable = GetResultAverageTable(dhaResults, settingsDha.Round);
                //Если для групп отсутствует состав
                foreach (var groupInfo in averageTable) {
                    if (groupInfo.Group == "*")
                        missingGroups = Resources.DhaNoInBaseIdenComponents;
                }
                var fractionsTable = GetFractionsTable(dhaResults, settingsDha.Round);
                var resultBoilingsTables = GetResultBoilingsTable(dhaResults, settingsDha.Round);
                var resultOctaneNumberTable = GetResultOctaneNumberTable(dhaResults, settingsDha.Round);
                var peaksResult = GetResultPeaksTable(dhaResults, settingsDha.Round);
                var peaksResult1 = new List<PeaksForReport>();
                var barcodeMessageList = new List<string>();
                // The call fills barcodeMessageList, and duplicates are removed afterwards.
                peaksResult1 = GetResultGroupsPeaksTable(dhaResults, chromatogramWrappers, settingsDha.Round, barcodeMessageList);
                barcodeMessageList = barcodeMessageList.Distinct().ToList();

                // Copies uniqueness flags from the averaged peaks onto report rows with the same
                // name; when averaged names repeat, the last matching peak's flag wins.
                if (dhaResults.RepeatabilityGroupPeaks != null) {
                    foreach (var rgp in dhaResults.RepeatabilityGroupPeaks) {
                        foreach (var add in peaksResult1) {
                            if (rgp.Name == add.Name) {
                                add.IsUnique = rgp.IsUnique;
                            }
                        }
                    }
                }

                //Таблица фракционного состава (96) - выход фракций. Получение отсортированного списка для этой таблицы тут, через также отсортированный список.
                var chromatogramPeaks = dhaResults.Chromatogram.Peaks.OrderBy(g => g.Time).ToList();
                double sumMass = 0;
                foreach (var peak in chromatogramPeaks) {
                    sumMass = sumMass + peak.MassPerc;
                    peak.SumMass = sumMass;
                }
                // The result is kept in the static DhaOutputObject as well as returned.
                DhaOutputObject = new ReportObjectDha(
                    resultChormsData,
                    chormsOctaneRon,
                    commonInfo,
                    resultPercTables,
                    averageTable,
                    resultBoilingsTables,
                    fractionsTable,
                    dhaResults.HydrocarbonContentInGasolineFraction.Groups,
                    oxygenate,
                    repTable,
                    resultOctaneNumberTable,
                    dhaResults.HydrocarbonRatios,
                    peaksResult,
                    peaksResult1,
                    missingGroups,
                    hydrocarbonKmetToLastDigitMessage,
                    additionalMessage,
                    additionalString,
                    mainchrom,
                    hydrocarbonToLastDigit,
                    barcodeMessageList,
                    chromatogramPeaks);
            }
            else {
                DhaOutputObject = CreateOutputObjectFatalError(chormsOctaneRon, errorText, barcodeOutMessageList,
                    mainchrom, settingsDha.Round);
            }
            return DhaOutputObject;
        }

        /// <summary>
        /// Returns a single total row with zero mass and oxygen mass formatted by round; for
        /// example round "F2" gives "0.00".
        /// </summary>
        private static List<OxygenatesTable> GetResultOxygenatesTable(string round) {
            return new List<OxygenatesTable> {
                new OxygenatesTable {
                    Name = Resources.DhaTotal_Result,
                    MassPercOutput = 0.ToString(round),
                    OxygenMassOutput = 0.ToString(round)
                }
            };
        }

        /// <summary>
        /// Maps each of several spellings of the six groups, including the English constants and
        /// the current resource strings, to that group's resource string. The not-identified
        /// resource maps to itself. Comparison is ordinal and case-sensitive, so anything else,
        /// including case variants, is returned unchanged.
        /// </summary>
        public static string GetGroup22(string group) {
            if(String.Equals(@group, "链烷烃") | String.Equals(@group, "Парафины") |
               String.Equals(group, GroupParaffins) |
               String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaParaffins)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaParaffins;
            }
            if(String.Equals(@group, "异链烷烃") | String.Equals(@group, "Изопарафины") | String.Equals(group, GroupIsoparaffins) | String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaIsoparaffins)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaIsoparaffins;
            }
            if(String.Equals(@group, "芳烃") | String.Equals(@group, "Ароматика") | String.Equals(@group, GroupAromatics) | String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaAromatics)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaAromatics;
            }
            if(String.Equals(@group, "环烷") | String.Equals(@group, "Нафтены") | String.Equals(@group, GroupNaphtenes) | String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaNaphtenes)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaNaphtenes;
            }
            if(String.Equals(@group, "烯烃") | String.Equals(@group, "Олефины") | String.Equals(@group, GroupOlefins) | String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaOlefins)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaOlefins;
            }
            if(String.Equals(@group, "含氧物") | String.Equals(@group, "Оксигенаты") | String.Equals(@group, GroupOxygenates) | String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaOxygenates)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaOxygenates;
            }
            if(String.Equals(@group, Welnovel.Analytic31.Combine.Properties.Resources.DhaNotIdentified)) {
                return Welnovel.Analytic31.Combine.Properties.Resources.DhaNotIdentified;
            }
            return @group;
        }

        /// <summary>
        /// Returns three values, the summed carbon, hydrogen and oxygen mass shares, each computed
        /// as atoms × atomic mass / molar mass × MassPerc. For example, C6H14 with molar mass 86.18
        /// and MassPerc 10 adds about 8.36 carbon and 1.64 hydrogen. A null or empty list returns
        /// an empty list, not three zeros.
        /// </summary>
        public static List<double> GetCarHydrNumbers(string id, List<DhaAveragePeakWrapper> allPeaks, ReferencePackage reference) {
            var result = new List<double>();
            if(allPeaks == null || allPeaks.Count == 0) { return result; }

            // Atomic masses of carbon, hydrogen and oxygen in g/mol.
            var constC = 12.011;
            var constH = 1.00794;
            var constO = 15.9994;
            var hcMassAll = 0.0;
            var hMassAll = 0.0;
            var oMassAll = 0.0;

            foreach(var peakWrapper in allPeaks) {
                if(peakWrapper.Component != null) {
                    var cForumla = new ChemFormulaInfo(peakWrapper.Component.Formula);
                    var c = cForumla.AtomCount("C");
                    var h = cForumla.AtomCount("H");
                    var o = cForumla.AtomCount("O");
                    var mMolar = peakWrapper.MolarMass;
                    double tempValueC = (c * constC) / mMolar * peakWrapper.MassPerc;
                    double tempValueH = (h * constH) / mMolar * peakWrapper.MassPerc;
                    double tempValueO = (o * constO) / mMolar * peakWrapper.MassPerc;

                    // A peak is left out when MassPerc or any of its three terms is NaN, for
                    // example when zero atoms are divided by a zero molar mass.
                    if (!double.IsNaN(peakWrapper.MassPerc) && !double.IsNaN(tempValueC) && !double.IsNaN(tempValueH) && !double.IsNaN(tempValueO))
                    {
                        hcMassAll += (c * constC) / mMolar * peakWrapper.MassPerc;
                        hMassAll += (h * constH) / mMolar * peakWrapper.MassPerc;
                        oMassAll += (o * constO) / mMolar * peakWrapper.MassPerc;
                    }

                }
            }
            result.Add(hcMassAll);
            result.Add(hMassAll);
            result.Add(oMassAll);
            return result;
        }

        /// <summary>
        /// Finds the calculation by name and its detailed-sections parameter. The settings
        /// subsection is added when that value contains either form of "show all", or the
        /// DhaSettingss resource. Contains is used, so a value listing several section names still
        /// matches.
        /// </summary>
        public static void ShowSettings(ReportSection reportSection, CombineSettings settings, string calcName) {
            var commonReportParam = settings.Calculations
                .Where(n => n.Name == calcName)
                .FirstOrDefault()
                .Parameters.Where(n => n.Name == DhaDetailedReportSections).FirstOrDefault();

            // Rewrites the stored parameter value from the raw key to the localized resource text,
            // so the change persists in the settings.
            if(commonReportParam.Value.ToString() == "CommonReportShowAll")
                commonReportParam.Value = Resources.CommonReportShowAll;
            var showAll = commonReportParam.Value.ToString().Contains(Resources.CommonReportShowAll)
                          | commonReportParam.Value.ToString().Contains("CommonReportShowAll");

            var names = new List<string> { Resources.DhaKeys };
            // The internal-standard mass parameter is listed only when some Astm7900 calculation
            // is both active and enabled.
            if(settings.Calculations.Any(i => i.Id.Contains("Astm7900") & i.IsActive & i.IsEnabled))
                names.Add(DhaMassFractionInternalStandardConst);

            var subsection = CombineHelper.GetCalculationSettingsForReport(settings, calcName, names.ToArray());
            if (showAll) { reportSection.AddSubSection(subsection); }
            else {
                if(commonReportParam.Value.ToString().Contains(Resources.DhaSettingss))
                    reportSection.AddSubSection(subsection);
            }
        }
    }
}
