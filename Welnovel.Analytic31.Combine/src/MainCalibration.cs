/*
 * Builds the calibration section of a combined chromatography report from the chromatogram files
 * that the combined package points to. GetReportSection first sets static chart size and
 * calculation name fields, then adds a settings block and calls GetCalibrationTables. That method
 * loads each file, collects distinct peak tuples through GetPeakTuples, and emits one header
 * subsection per file and one table per peak name. Each table row holds concentration, amount,
 * area and accuracy, plus optional RSD-by-level, normative and chart columns. Results that break
 * the configured RSD, R² or normative limits are marked red and summed up in an error message
 * under the table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Has only static members, so every report build shares the chart size and calculation name
    /// fields below.
    /// </summary>
    public class MainCalibration
    {
        /// <summary>
        /// The remaining string constants are parameter names; GetReportSection uses them as keys
        /// to read values for the current calculation from settings.Calculations.
        /// </summary>
        public const string Id = "MainCalibration";

        public const string CalibrationControlRsdR2 = "MainCalibrationControlRsdR2";

        public const string CalibrationControlAccuracy = "MainCalibrationControlAccuracy";

        public const string CalibrationControlRsdByLevel = "MainCalibrationRsdByLevelsSettingsFile";
        
        public const string DisplayDate = "MainCalibrationDisplayDate";

        public const string ShowChart = "MainCalibrationShowChart";

        public const string ShowSettings = "MainCalibrationShowSettings";

        public const string ChartWidth = "MainCalibrationChartWidth";

        public const string ChartHeight = "MainCalibrationChartHeight";

        public const string RoundAmount = "MainCalibrationRoundAmount";

        public const string RoundArea = "MainCalibrationRoundArea";

        public const string RoundAccuracy = "MainCalibrationRoundAccuracy";

        /// <summary>
        /// Tolerance for every zero test and equality test on doubles in this class, including
        /// duplicate detection and matching concentrations to levels.
        /// </summary>
        private const double Epsilon = 1E-15;

        /// <summary>
        /// Chart width and height in pixels. GetReportSection sets them from centimetre settings,
        /// and the table builder reads them for the chart and the img tag.
        /// </summary>
        private static double _width;

        private static double _height;

        /// <summary>
        /// Set at the start of GetReportSection and used for every settings lookup in that call.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Settings used when none are stored: version 6, inactive but enabled. The three
        /// control-file parameters are locked and open a file picker, and the three rounding
        /// formats default to "F3" and open a format picker.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 6,
                IsActive = false,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = false
                    },
                    new Parameter
                    {
                        Name = DisplayDate,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = ShowChart,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = ShowSettings,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = ChartWidth,
                        Value = 4.0
                    },
                    new Parameter
                    {
                        Name = ChartHeight,
                        Value = 3.0
                    },
                    new Parameter
                    {
                        Name = CalibrationControlRsdR2,
                        Value = "",
                        IsLock = true,
                        Action = ActionId.OpenFileSettings
                    },
                    new Parameter
                    {
                        Name = CalibrationControlAccuracy,
                        Value = Resources.ConvergenceSettingsDefault,
                        Action = ActionId.OpenFileSettings,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = CalibrationControlRsdByLevel,
                        Value = Resources.ConvergenceSettingsDefault,
                        Action = ActionId.OpenFileSettings,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = RoundAmount,
                        IsLock = true,
                        Value = "F3",
                        Action = ActionId.SelectFormatColumn
                    },
                    new Parameter
                    {
                        Name = RoundArea,
                        IsLock = true,
                        Value = "F3",
                        Action = ActionId.SelectFormatColumn
                    },
                    new Parameter
                    {
                        Name = RoundAccuracy,
                        IsLock = true,
                        Value = "F3",
                        Action = ActionId.SelectFormatColumn
                    }
                }
            };
        }

        /// <summary>
        /// Entry point. It must run before GetCalibrationTables because it sets the static chart
        /// size that the tables read.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Overwrites the shared static name, so each call works on the calculation named here.
            _calcName = calcName;
            var calibrationSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = settings.Calculations.IsNewPage(_calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };

            // Sizes are stored in centimetres. The 4×3 fallbacks match the defaults and are
            // converted to pixels for the chart bitmap and the img tag.
            _width = settings.Calculations.GetValue(_calcName, ChartWidth, 4.0).ConvertCm2Px();
            _height = settings.Calculations.GetValue(_calcName, ChartHeight, 3.0).ConvertCm2Px();

            // Wraps the settings for this calculation. It provides the RSD/R², accuracy and
            // RSD-by-level parameter sets and the display flags used when building tables.
            var calibrationControlSettings = new CalibrationSettings(settings, _calcName);

            var isShowSettings = settings.Calculations.GetValue(_calcName, ShowSettings, false);

            var pathRsdR2 = settings.Calculations.GetValue(_calcName, CalibrationControlRsdR2, "");

            var pathAccuracy = settings.Calculations.GetValue(_calcName, CalibrationControlAccuracy, "");

            var pathRsdR2Level = settings.Calculations.GetValue(_calcName, CalibrationControlRsdByLevel, "");

            // The full mode renders the contents of each control file. The other mode only lists
            // the file paths.
            if (isShowSettings)
            {
                calibrationSection.AddSubSection(GetCalculationSettingsForReport(calibrationControlSettings, pathRsdR2));
                calibrationSection.AddSubSection(Convergence.SettingsToReport(calibrationControlSettings.AccuracyParams, pathAccuracy));
                calibrationSection.AddSubSection(Convergence.SettingsToReport(calibrationControlSettings.RsdR2LevelParams, pathRsdR2Level));
            }
            else
            {
                // The simple mode lists only the paths that contain a colon; see
                // GetSimpleSettingsForReport.
                calibrationSection.AddSubSection(GetSimpleSettingsForReport(pathRsdR2, pathAccuracy, pathRsdR2Level));
            }
            
            // The tables come after the settings block, in the order GetCalibrationTables returns
            // them: each file header followed by its per-peak tables.
            foreach (var table in GetCalibrationTables(data, calibrationControlSettings))
            {
                calibrationSection.AddSubSection(table);
            }

            return calibrationSection;
        }

        /// <summary>
        /// Collects every parallel peak tuple for the permanent peaks of integrable channels. It
        /// drops incomplete tuples and near-exact duplicates, then returns them sorted.
        /// </summary>
        private static List<PeakTuple> GetPeakTuples(ChromatogramPackage package)
        {
            var peakTuples = new List<PeakTuple>();
            // Channels that are not integrable take no part in calibration, so their peaks are
            // never considered.
            var channels = package.Chromatogram.Channels.Where(c => c.IsIntegrable);

            foreach (var channel in channels)
            {
                var peaks = channel.Peaks.Where(p => p.IsPermanent);
                foreach (var peak in peaks)
                {
                    // Each peak may yield several tuples, one for each related chromatogram in the
                    // package, taken in analysis mode.
                    var peakTuplesFromCurrent = PeakTuple.ParallelPeaks(peak, channel, package, ChromatogramPurpose.Analysis);
                    foreach (var peakTupleFromCurrent in peakTuplesFromCurrent)
                    {
                        // Tuples without a chromatogram, channel or peak are skipped, because the
                        // duplicate check and the sort below dereference all three.
                        if (peakTupleFromCurrent.Chromatogram == null ||
                            peakTupleFromCurrent.Channel == null ||
                            peakTupleFromCurrent.Peak == null)
                        {
                            continue;
                        }

                        // A tuple counts as a duplicate when chromatogram id, peak name and
                        // channel name match and response and calibration quantity agree within
                        // 1E-15. The first tuple seen is kept.
                        if (peakTuples?.FirstOrDefault(p =>
                            p.Chromatogram.Id == peakTupleFromCurrent.Chromatogram.Id &&
                            p.Peak?.Name == peakTupleFromCurrent.Peak?.Name &&
                            p.Channel?.Name == peakTupleFromCurrent.Channel?.Name &&
                            p.Response.IsEqual(peakTupleFromCurrent.Response, Epsilon) &&
                            p.CalibrationQuantity.Value.IsEqual(peakTupleFromCurrent.CalibrationQuantity.Value, Epsilon)) != null)
                        {
                            continue;
                        }

                        peakTuples.Add(peakTupleFromCurrent);
                    }
                }
            }

            // Sorts by peak ordinal number, then by name, then by calculation index, so components
            // appear in a stable order.
            return peakTuples
                .OrderBy(p => p.Peak.OrdinalNumber)
                .ThenBy(p => p.Peak.Name)
                .ThenBy(p => p.Peak.Calculation.Index)
                .ToList();
        }

        /// <summary>
        /// Produces the per-file header subsections and the per-component calibration tables in one
        /// flat list, in the order they are built.
        /// </summary>
        private static List<ReportSubSection> GetCalibrationTables(CombineData data, CalibrationSettings calibrationControlSettings)
        {
            var tables = new List<ReportSubSection>();
            // Chromatogram-number keys already emitted. They are used to fold files with the same
            // content into one header.
            var usedNumbers = new List<string>();
            // The most recent header subsection, which receives the names of later files whose key
            // is already used.
            ReportSubSection currentSection = null;

            // Provider strings are stripped of their prefix to get file paths. The array is built
            // up front, before any file is read.
            foreach (string provider in data.Package.AllChromatograms.Select(c => c.Provider.UnPrefix()).ToArray())
            {
                // Providers whose file does not exist are skipped without any message.
                if (File.Exists(provider))
                {
                    // Loads only the main and extra chromatograms, the channel properties and the
                    // peaks, which is enough for tuples and calibration functions.
                    var package = ChromatogramPackageSerializer.Deserialize(provider,
                    ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ExtraChromatograms |
                    ChromatogramPackageDepth.ChanneslProperties |
                    ChromatogramPackageDepth.Peaks);

                    // Tuples come only from this file's package, so each file's tables reflect
                    // that file alone.
                    var peakTuples = GetPeakTuples(package);

                    // The key joins every chromatogram as "#date time number" with a five-digit
                    // number. For example, number 42 gives "#2020-01-02 10-30-00 00042", and
                    // several chromatograms are joined with ", ", ordered by number.
                    string numbers = $"{string.Join(", ", package.Chromatograms.OrderBy(c => c.Number).Select(c => string.Format("#{0:yyyy-MM-dd HH-mm-ss} {1:D5}", c.AnalyseDate, c.Number)).ToArray())}";
                    if (!usedNumbers.Contains(numbers))
                    {
                        usedNumbers.Add(numbers);
                    }
                    else
                    {
                        if (currentSection == null) continue;
                        // A repeated key adds this file's name to the most recently created header
                        // instead of building new tables for it.
                        currentSection.Name += ", " + Path.GetFileNameWithoutExtension(provider);
                        continue;
                    }

                    // The key string is shown in italics as the header's message, so a reader sees
                    // which chromatograms the file holds.
                    var messages = new Cell(numbers, CellStyle.Italic, "R");
                    var section = new ReportSubSection
                    {
                        Name = string.Format(Resources.MainCalibrationHeader, Path.GetFileNameWithoutExtension(provider)),
                        Messages = new Cells(messages),
                        IsNumerableMessages = false
                    };
                    tables.Add(section);
                    currentSection = section;

                    // One table per distinct peak name. Peaks with the same name from different
                    // channels or chromatograms end up in the same table.
                    foreach (var groupByName in peakTuples.GroupBy(p => p.Peak.Name))
                    {
                        var unacceptable = new List<string>();
                        // Sorted by standard concentration, then by chromatogram number. This is a
                        // deferred query, so it is run again each time it is enumerated below.
                        var table = peakTuples
                            .Where(p => p.Peak.Name == groupByName.Key)
                            .OrderBy(p => p.CalibrationConcentration.Value)
                            .ThenBy(p => p.Chromatogram.Number);

                        // The first tuple has the lowest concentration. Its peak supplies the
                        // formula, the statistics and the chart for the whole table.
                        var firstPeakTuple = table.FirstOrDefault();

                        if (firstPeakTuple == null) continue;

                        // The formula is shown in E3 format. R² is rounded to F4 and RSD to G3.
                        // Both are null when the calibration function has no statistics.
                        var formula = firstPeakTuple.Peak.CalibrationFunc.FuncToString("E3");
                        var statistics = (firstPeakTuple.Peak.CalibrationFunc as ICalibrationStatistics)?.Statistics;
                        string determination = statistics?.Determination.Round("F4");
                        string relativeStandardDeviation = statistics?.RelativeStandardDeviation.Round("G3");
                        string name = string.Format(Resources.MainCalibrationTableName, groupByName.Key, formula, determination, relativeStandardDeviation);
                        var reportSection = new ReportSubSection
                        {
                            Id = "Calibration-" + groupByName.Key,
                            Name = name,
                            Style = TableStyle.StripedColumns,
                            Table = new ReportTable(),
                            Messages = new Cells(),
                            GroupForColumns = new List<int>()
                        };

                        // Columns are added in the same order that each row adds its cells below.
                        // Optional columns depend on the same flags in both places.
                        reportSection.AddKeyAndSimpleHeader("Number", "#");
                        if (calibrationControlSettings.IsShowDate)
                        {
                            reportSection.AddKeyAndSimpleHeader("Date", Resources.MainCalibrationDate);
                        }

                        reportSection.AddKeyAndSimpleHeader("ConcStandard", Resources.MainCalibrationConcStandard);
                        // The index of each header added to GroupForColumns is found by its label
                        // text in SimpleHeaders.
                        reportSection.GroupForColumns.Add(reportSection.SimpleHeaders.IndexOf(Resources.MainCalibrationConcStandard));
                        reportSection.AddKeyAndSimpleHeader("Amount", Resources.MainCalibrationAmount);
                        reportSection.AddKeyAndSimpleHeader("Area", Resources.PeakParamArea);
                        reportSection.AddKeyAndSimpleHeader("Accuracy", Resources.MainCalibrationAccuracy);

                        // The normative accuracy column exists only when an accuracy control file
                        // supplied parameters.
                        if (calibrationControlSettings.AccuracyParams != null)
                        {
                            reportSection.AddKeyAndSimpleHeader("AccuracyNormative", Resources.MainCalibrationAccuracyNorm);
                        }

                        // The RSD-by-level columns and their normatives appear only when level
                        // parameters were loaded, and both are added to GroupForColumns.
                        if (calibrationControlSettings.RsdR2LevelParams != null)
                        {
                            reportSection.AddKeyAndSimpleHeader("RsdByLevels", Resources.MainCalibrationRsvByLevels);
                            reportSection.AddKeyAndSimpleHeader("RsdByLevelsNormative", Resources.MainCalibrationRsvByLevelsNormative);
                            reportSection.GroupForColumns.Add(reportSection.SimpleHeaders.IndexOf(Resources.MainCalibrationRsvByLevels));
                            reportSection.GroupForColumns.Add(reportSection.SimpleHeaders.IndexOf(Resources.MainCalibrationRsvByLevelsNormative));
                        }

                        if (calibrationControlSettings.IsShowChart)
                        {
                            reportSection.AddKeyAndSimpleHeader("Chart", Resources.MainCalibrationChart);
                            reportSection.GroupForColumns.Add(reportSection.SimpleHeaders.IndexOf(Resources.MainCalibrationChart));
                        }

                        // The chart is drawn on the WPF application dispatcher and waited for
                        // synchronously. When no Application exists, the bitmap stays null and the
                        // chart cell is empty.
                        Bitmap bitmap = null;
                        var chartSettings = new ChartSettings { Width = _width, Height = _height };
                        if (Application.Current != null &&
                            Application.Current.Dispatcher != null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                bitmap = ReportChart.GetCalibrationChart(firstPeakTuple.Peak, chartSettings);
                            }));
                        }

                        // The PNG is embedded as a base64 data URI, sized by the pixel width and
                        // height taken from settings.
                        var imageBase64 = bitmap?.Bitmap2Base64() ?? "";
                        var html = !string.IsNullOrEmpty(imageBase64) ? $"<img src=\"data:image/png;base64,{imageBase64}\" width=\"{_width}\" height=\"{_height}\"/>" : "";

                        // Checks against the RSD/R² control file only when the settings flag asks
                        // for it.
                        if (calibrationControlSettings.IsNeedControl)
                        {
                            // A control entry for this exact peak name wins. Otherwise the entry
                            // with an empty name acts as a fallback for every component.
                            var settings = calibrationControlSettings.RsdR2ControlParams.CalibrationControlPeaks.FirstOrDefault(c => c.Name == firstPeakTuple.Peak.Name) ??
                                calibrationControlSettings.RsdR2ControlParams.CalibrationControlPeaks.FirstOrDefault(c => string.IsNullOrEmpty(c.Name));

                            if (settings != null)
                            {
                                // A zero limit turns the check off. If the statistics are null,
                                // the lifted comparison is false and nothing is added. For
                                // example, Rsd 2 with a statistic of 2.5 adds "RSD > 2".
                                if (!settings.Rsd.IsZero(Epsilon))
                                {
                                    if (statistics?.RelativeStandardDeviation > settings.Rsd)
                                    {
                                        unacceptable.Add($"{Resources.MainCalibrationRSD} > {settings.Rsd}");
                                    }
                                }

                                // Same scheme for R²: a value of 0.995 against a limit of 0.999
                                // adds "R² < 0.999".
                                if (!settings.R2.IsZero(Epsilon))
                                {
                                    if (statistics?.Determination < settings.R2)
                                    {
                                        unacceptable.Add($"R² < {settings.R2}");
                                    }
                                }
                            }
                        }

                        // Levels are the exact standard-concentration values. The per-row RSD
                        // below looks up its level here with the same tolerance.
                        var groupByLevel = table.GroupBy(p => p.CalibrationConcentration.Value);
                        // Stays true only until the first row is written, so only that row carries
                        // the chart image.
                        bool formulaChanged = true;
                        int levelCount = 0;
                        string currentLevel = "";
                        // Starts at 0, and zero concentrations are skipped, so the first row
                        // written always counts as a new level.
                        double currentLevelValue = 0d;

                        foreach (var tuple in table)
                        {
                            if (tuple.Peak == null) continue;

                            // Rows with zero standard concentration, zero calibration quantity or
                            // zero area are left out of the table.
                            if (tuple.CalibrationConcentration.Value.IsZero(Epsilon)) continue;
                            if (tuple.CalibrationQuantity.Value.IsZero(Epsilon)) continue;
                            if (tuple.Peak.Calculation.Area.IsZero(Epsilon)) continue;

                            var concStandard = tuple.CalibrationConcentration.Value;
                            if (concStandard.IsZero(Epsilon))
                                continue;

                            var quantity = tuple.CalibrationQuantity.Value;

                            // A level boundary is a change in concentration between consecutive
                            // sorted rows.
                            if (!concStandard.IsEqual(currentLevelValue, Epsilon))
                            {
                                currentLevelValue = concStandard;
                                // The prefix alternates between "" and " " at each new level.
                                // Concentrations 1, 1, 2, 5 give " ", " ", "", " ", so RSD texts
                                // of neighbouring levels differ even when their numbers are equal.
                                currentLevel = currentLevel == "" ? " " : "";
                            }

                            // Per-level RSD is taken over the areas of this component's tuples
                            // whose standard concentration matches this level. Zero concentrations
                            // and zero areas are left out,
                            // and if no group matches, the value becomes NaN.
                            var rsd = groupByLevel
                                .FirstOrDefault(g => g.Key.IsEqual(concStandard, Epsilon))
                                ?.ToArray()
                                .Where(g => !g.CalibrationConcentration.Value.IsZero(Epsilon) && !g.Peak.Calculation.Area.IsZero(Epsilon))
                                .Select(g => g.Peak.Calculation.Area)
                                .CalcRsd()
                                .RoundedDouble("G2") ?? double.NaN;

                            // A missing RSD is shown as a dash, with the level prefix kept.
                            var rsdLevel = double.IsNaN(rsd) ? $"{currentLevel}–" : $"{currentLevel}{rsd}";

                            // Looks up the normative RSD for this concentration and component in
                            // the level parameters, rounded to G2. A NaN normative also shows as a
                            // dash.
                            var normative = Convergence
                                .GetNormative(calibrationControlSettings.RsdR2LevelParams, concStandard, tuple.Peak.Name)
                                .RoundedDouble("G2");

                            var normativeLevel = double.IsNaN(normative) ? $"{currentLevel}–" : $"{currentLevel}{normative}";
                            var styleAboveLevel = CellStyle.None;

                            // Comparisons with NaN are false, so a missing RSD or normative never
                            // marks the cell red. The reason is listed only once per table.
                            if (rsd > normative)
                            {
                                styleAboveLevel = CellStyle.Red;
                                if (!unacceptable.Contains(Resources.MainCalibrationRsdLevelOutOfNorm))
                                {
                                    unacceptable.Add(Resources.MainCalibrationRsdLevelOutOfNorm);
                                }
                            }

                            // Accuracy is rounded to G2 for both the comparison and the display
                            // unless it is NaN.
                            var calculationAccuracy = double.IsNaN(tuple.Peak.Calculation.CalibrationAccuracyPercent) ?
                                double.NaN :
                                tuple.Peak.Calculation.CalibrationAccuracyPercent.RoundedDouble("G2");

                            CellStyle styleAccuracyCalculation = CellStyle.None;
                            double normativeAccuracy = double.NaN;
                            if (calibrationControlSettings.AccuracyParams != null)
                            {
                                // Unlike the RSD normative, the accuracy normative is looked up by
                                // the peak's calculated concentration, not by the standard
                                // concentration.
                                normativeAccuracy = Convergence
                                                        .GetNormative(calibrationControlSettings.AccuracyParams, tuple.Peak.Concentration.Value, tuple.Peak.Name);
                                var normativeAccuracyRound = double.IsNaN(normativeAccuracy) ? double.NaN : normativeAccuracy.RoundedDouble("G2");
                                // Red only when both values exist and the accuracy is above the
                                // rounded normative. The cell itself shows the unrounded
                                // normative.
                                if (!double.IsNaN(normativeAccuracyRound) &&
                                    !double.IsNaN(calculationAccuracy) &&
                                    calculationAccuracy > normativeAccuracyRound)
                                {
                                    styleAccuracyCalculation |= CellStyle.Red;
                                    if (!unacceptable.Contains(Resources.MainCalibrationAccuracyUnacceptable))
                                    {
                                        unacceptable.Add(Resources.MainCalibrationAccuracyUnacceptable);
                                    }
                                }
                            }

                            var cells = new Cells();
                            // Cells follow the header order above, so each optional cell depends
                            // on the same flag as its column.
                            cells.AddCell(tuple.Chromatogram.Number, "R");
                            if (calibrationControlSettings.IsShowDate)
                            {
                                cells.AddCell(tuple.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"), "R");
                            }

                            // Long round-trip forms switch to G4. For example, 0.30000000000000004
                            // is 19 characters and shows as 0.3, while 2.5 keeps "R".
                            cells.AddCell(concStandard, concStandard.ToString("R").Length > 15 ? "G4" : "R");
                            // Amount, area and accuracy use the user-selected format strings,
                            // which default to "F3".
                            cells.AddCell(quantity, calibrationControlSettings.RoundAmount);
                            cells.AddCell(tuple.Peak.Calculation.Area, calibrationControlSettings.RoundArea);
                            cells.AddCell(calculationAccuracy, styleAccuracyCalculation, calibrationControlSettings.RoundAccuracy);

                            if (calibrationControlSettings.AccuracyParams != null)
                            {
                                cells.AddCell(normativeAccuracy, CellStyle.Number, "R");
                            }

                            if (calibrationControlSettings.RsdR2LevelParams != null)
                            {
                                // The RSD cell gets red as well as number style when it exceeds
                                // the level normative.
                                cells.AddCell(rsdLevel, styleAboveLevel | CellStyle.Number, "R");
                                cells.AddCell(normativeLevel, CellStyle.Number, "R");
                            }

                            if (calibrationControlSettings.IsShowChart)
                            {
                                // Later rows repeat the previous cell's content through AsPrev
                                // instead of embedding the image again.
                                cells.AddCell(formulaChanged ? html : reportSection.AsPrev(), "R");
                            }

                            reportSection.Table.Add(cells);
                            // Reset after a row is actually written, so skipped tuples do not use
                            // up the chart row.
                            formulaChanged = false;
                            levelCount++;
                        }

                        // All reasons collected for this component are joined into one error
                        // message below its table.
                        if (unacceptable.Count > 0)
                        {
                            string message = $"{Resources.MainCalibrationUnacceptable}: {string.Join(", ", unacceptable)}";
                            reportSection.Messages.AddCellError(message);
                        }

                        // Tables in which every tuple was filtered out are dropped, while the file
                        // header subsection stays.
                        if (reportSection.Table.Count >= 1)
                        {
                            tables.Add(reportSection);
                        }
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Renders the RSD/R² control file as a component, RSD and R² table under a line naming the
        /// file.
        /// </summary>
        public static ReportSubSection GetCalculationSettingsForReport(CalibrationSettings calibrationControlSettings, string file)
        {
            // Returns null when no parameter set was loaded at all, and also, below, when the
            // RSD/R² set has no control peaks.
            if (calibrationControlSettings.RsdR2ControlParams == null &&
                calibrationControlSettings.AccuracyParams == null &&
                calibrationControlSettings.RsdR2LevelParams == null) return null;

            var reportSection = new ReportSubSection
            {
                Name = Resources.MainCalibrationControlRsdR2,
                Style = TableStyle.StripedColumns,
                SimpleHeaders = new List<string>
                {
                    Resources.CommonComponent,
                    Resources.MainCalibrationRSD,
                    "R²"
                },
                IsNumerableMessages = false,
                Messages = new Cells(string.Format(Resources.CommonSettingsFile, file))
            };

            var reportTable = new ReportTable();

            if (calibrationControlSettings.RsdR2ControlParams?.CalibrationControlPeaks != null)
            {
                foreach (var set in calibrationControlSettings?.RsdR2ControlParams?.CalibrationControlPeaks)
                {
                    // An entry with an empty name is the fallback for all components, so it is
                    // labelled with the show-all text.
                    var name = string.IsNullOrEmpty(set.Name) ? Resources.CommonReportShowAll : set.Name;
                    var cells = new Cells();
                    cells.AddCell(name, "R");
                    // Zero means the check is off and is shown as a dash. Other values use
                    // round-trip format.
                    cells.AddCell(set.Rsd.IsZero(Epsilon) ? "–" : set.Rsd.Round("R"), "R");
                    cells.AddCell(set.R2.IsZero(Epsilon) ? "–" : set.R2.Round("R"), "R");
                    reportTable.Add(cells);
                }
            }
            else
            {
                return null;
            }


            reportSection.Table = reportTable;

            return reportSection;
        }

        /// <summary>
        /// Lists the control-file paths in a two-column table without opening the files.
        /// </summary>
        public static ReportSubSection GetSimpleSettingsForReport(string pathRsdR2, string pathAccuracy, string pathRsdR2Level)
        {
            var reportSection = new ReportSubSection
            {
                Style = TableStyle.MergedHeaders,
                Table = new ReportTable()
            };

            // Only values that contain a colon, such as paths with a drive letter, are listed. An
            // empty value or a bare file name adds no row.
            if (pathRsdR2.Contains(':'))
            {
                reportSection.Table.Add(new Cells(Resources.MainCalibrationControlRsdR2 + ":", pathRsdR2));
            }

            if (pathAccuracy.Contains(':'))
            {
                reportSection.Table.Add(new Cells(Resources.MainCalibrationControlAccuracy + ":", pathAccuracy));
            }

            if (pathRsdR2Level.Contains(':'))
            {
                reportSection.Table.Add(new Cells(Resources.MainCalibrationRsdByLevelsSettingsFile + ":", pathRsdR2Level));
            }

            return reportSection;
        }
    }
}
