/*
 * Builds the calibration part of a report. Default supplies the section's starting settings, a
 * parameter list whose Ids are copied from their Names. GetReportSection reads those settings
 * back: it gathers every peak of every channel of the package's chromatogram and makes one table
 * subsection per peak. Rows come from GetParallelPeaks for calibration runs, and columns come from
 * the active parameters whose Id matches a case in its switch. A calibration chart is drawn on the
 * WPF dispatcher when an application exists and is embedded as a base64 PNG in the first row's
 * last cell.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.ReportHelper;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class Calibration
    {
        /// <summary>
        /// Used as the section Id and as the default Name in Default.
        /// </summary>
        public const string Id = "Calibration";

        /// <summary>
        /// These strings are compared with Parameter.Id in GetReportSection's switch, so a
        /// parameter whose Id matches none of them adds no column.
        /// </summary>
        private const string CalibrationDate = "CalibrationDate";
        private const string CalibrationAmount = "CalibrationAmount";
        private const string CalibrationArea = "PeaksResultParam.Calculation.Area";
        private const string CalibrationHeight = "PeaksResultParam.Calculation.Height";
        private const string CalibrationAccuracy = "CalibrationAccuracy";

        #region Default

        /// <summary>
        /// Static and shared by all callers; only Default assigns it here, so it stays 0 until
        /// Default has run once.
        /// </summary>
        public static int Version { get; set; }

        public static SettingsSection Default()
        {
            // Every call to Default overwrites the shared Version before it is copied into the new
            // settings.
            Version = 3;

            var settings = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = false,
                Parameters =
                    new System.Collections.ObjectModel.ObservableCollection<Parameter>
                    {
                        new Parameter
                        {
                            // The two Common parameters have no case in GetReportSection's switch,
                            // so they never produce a column even when active.
                            Name = "CommonNewPdfPage",
                            IsMovable = false,
                            Value = false
                        },
                        new Parameter
                        {
                            Name = "CommonHideHeader",
                            IsMovable = false,
                            Value = false
                        },
                        new Parameter
                        {
                            Name = CalibrationDate,
                            IsMovable = true,
                            IsLock = true,
                            IsActive = true,
                            DisplayTotals = -1
                            ,
                            Value = ""
                        },
                        new Parameter
                        {
                            Name = CalibrationAmount,
                            IsMovable = true,
                            IsLock = true,
                            IsActive = true,
                            DisplayTotals = -1
                            ,
                            Value = "F3",
                            Action = ActionId.RoundAndTotals
                        },
                        new Parameter
                        {
                            Name = CalibrationArea,
                            IsMovable = true,
                            IsLock = true,
                            IsActive = true,
                            DisplayTotals = -1
                            ,
                            Value = "F3",
                            Action = ActionId.RoundAndTotals
                        },
                        new Parameter
                        {
                            Name = CalibrationHeight,
                            IsMovable = true,
                            IsLock = true,
                            IsActive = false,
                            DisplayTotals = -1
                            ,
                            Value = "F3",
                            Action = ActionId.RoundAndTotals
                        },
                        new Parameter
                        {
                            Name = CalibrationAccuracy,
                            IsMovable = true,
                            IsLock = true,
                            IsActive = true,
                            DisplayTotals = -1
                            ,
                            Value = "F3",
                            Action = ActionId.RoundAndTotals
                        }
                    }
            };
            // The switch in GetReportSection matches on Id, not Name, so without this copy no
            // column would be produced.
            foreach (var p in settings.Parameters)
            {
                p.Id = p.Name;
            }

            return settings;
        }

        #endregion

        /// <summary>
        /// Builds one subsection per peak in the current chromatogram, each with a row per related
        /// calibration run and a chart in the last column.
        /// </summary>
        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            var section = new ReportSection
            {
                Id = Id,
                Name = settingsSection.GetName(),
                IsNewPdfPage = Process.ReportHelper.IsNewPage(settingsSection),
                SubSections = new List<ReportSubSection>()
            };

            // The result selector pairs each peak with its own channel but with the one package
            // chromatogram. Sorting by ordinal number, then name, then calculation index fixes the
            // subsection order.
            var peaks = data.Package.Chromatogram.Channels
                .SelectMany(channel => channel.Peaks, (channel, peak) => new CalibrationPeak(peak, channel, data.Package.Chromatogram))
                .OrderBy(p => p.Peak.OrdinalNumber)
                .ThenBy(p => p.Peak.Name)
                .ThenBy(p => p.Peak.Calculation.Index)
                .ToArray();
            for (var i = 0; i < peaks.Length; i++)
            {
                var calibrationPeak = peaks[i];

                // E3 gives the function text in exponent form with three decimals for the
                // subsection title.
                var funcString = calibrationPeak.Peak.CalibrationFunc.FuncToString("E3");

                // The Id is built only from the peak name, so same-named peaks in different
                // channels get equal Ids.
                var subsection = new ReportSubSection
                {
                    Id = "Calibration-" + calibrationPeak.Peak.Name,
                    Name = calibrationPeak.Peak.Name + " (" + funcString + ")",
                    Style = TableStyle.Calibration,
                    Table = new ReportTable()
                };

                // Returns an empty set for a non-permanent peak, which leaves the subsection with
                // no rows; it is still added to the section.
                var relatedPeaks = GetParallelPeaks(calibrationPeak.Peak, ChromatogramPurpose.Calibration);
                // Functions that don't implement ICalibrationStatistics leave statistics null, and
                // string.Format prints the null values as empty text. Example: a Determination of
                // 0.998765 prints as 0.9988.
                var fas = calibrationPeak.Peak.CalibrationFunc as ICalibrationStatistics;
                var statistics = fas != null ? fas.Statistics : null;
                var statistic = string.Format("R² = {0:F4}  {1} = {2:F3}%",
                    statistics != null ? statistics.Determination : (double?)null,
                    Properties.Resources.CalibrationRSD,
                    statistics != null ? statistics.RelativeStandardDeviation : (double?)null);

                // Makes sure only the first row gets the chart image; later rows point back to it
                // through AsPrev.
                var isFirst = true;
                System.Drawing.Bitmap bitmap = null;
                var chartSettings = new ChartSettings { Width = 200, Height = 150 };

                // Dispatcher.Invoke is synchronous, so bitmap is set before the next line runs.
                // Without a running WPF application, bitmap stays null and no image is emitted.
                if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        bitmap = ReportChart.GetCalibrationChart(calibrationPeak.Peak, chartSettings);
                    }));
                }

                // A null bitmap or a null conversion both end as an empty string, which the next
                // line keeps empty instead of wrapping it in an img tag.
                var img = (bitmap != null ? bitmap.Bitmap2Base64() : null) ?? "";
                img = !string.IsNullOrEmpty(img) ? string.Format("<img src=\"data:image/png;base64,{0}\" width=\"{1}\" height=\"{2}\"/>", img, chartSettings.Width, chartSettings.Height) : "";

                // The order of the active parameters in the collection decides the column order
                // after the leading number column.
                var parameters = settingsSection.Parameters.Where(p => p.IsActive).ToList();
                // This OrderBy replaces the primary order from GetParallelPeaks, but LINQ sorting
                // is stable, so runs with equal numbers keep that earlier order. Entries without a
                // peak are dropped.
                foreach (var p in relatedPeaks.OrderBy(p => p.Chromatogram.Number).Where(p => p.Peak != null))
                {
                    subsection.AddKeyAndSimpleHeader("Number", "#");
                    var targetConcentration = ((DeltaValue)p.Peak.Concentration).Value;
                    // Amount = the run's own sample volume × target concentration, e.g.
                    // 0.5 × 20 = 10; the cast assumes Concentration is a DeltaValue.
                    var amount = p.Chromatogram.Sample.Volume.Value * targetConcentration;
                    // The first cell of every row is the run's chromatogram number.
                    var cells = new Cells(new Cell(p.Chromatogram.Number, "R"));

                    foreach (Parameter parameter in parameters)
                    {
                        switch (parameter.Id)
                        {
                            case CalibrationDate:
                                subsection.AddKeyAndSimpleHeader("Date", Properties.Resources.CalibrationDate);
                                // A fixed, culture-free date layout, independent of the
                                // parameter's Value.
                                cells.AddCell(p.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"));
                                break;
                            case CalibrationAmount:
                                subsection.AddKeyAndSimpleHeader("Amount", Properties.Resources.CalibrationAmount);
                                // The parameter's Value is passed as the numeric format, so "F3"
                                // shows an amount of 10 as 10.000. The cast needs Value to be a
                                // string.
                                cells.AddCell(amount, (string)parameter.Value);
                                break;
                            case CalibrationArea:
                                subsection.AddKeyAndSimpleHeader("Area", Properties.Resources.PeaksResultParam_Calculation_Area);
                                cells.AddCell(p.Peak.Calculation.Area, (string)parameter.Value);
                                break;
                            case CalibrationHeight:
                                subsection.AddKeyAndSimpleHeader("Height", Properties.Resources.PeaksResultParam_Calculation_Height);
                                cells.AddCell(p.Peak.Calculation.Height, (string)parameter.Value);
                                break;
                            case CalibrationAccuracy:
                                subsection.AddKeyAndSimpleHeader("Accuracy", Properties.Resources.CalibrationAccuracy);
                                cells.AddCell(p.Peak.Calculation.CalibrationAccuracyPercent, (string)parameter.Value);
                                break;
                        }
                    }

                    // The statistic text serves as the header of the last column. That column
                    // holds the chart in the first row and a back-reference in the others.
                    subsection.AddKeyAndSimpleHeader("Statistic", statistic);
                    cells.AddCell(isFirst ? img : subsection.AsPrev());
                    subsection.Table.Add(cells);

                    // Points grouping at the last header column, the Statistic/chart column. It is
                    // reassigned on every row with the same value.
                    var group = subsection.SimpleHeaders.Count - 1;
                    subsection.GroupForColumns = new List<int> { group };


                    isFirst = false;
                }

                // Added even when no rows were produced.
                section.AddSubSection(subsection);
            }




            return section;
        }

        /// <summary>
        /// chan and pack are optional; when null they are found from the peak's owners. Returns an
        /// empty array when the peak is null or not permanent, or when either owner can't be found.
        /// </summary>
        private static IEnumerable<PeakTuple> GetParallelPeaks(Peak peak, ChromatogramPurpose purpose,
           Channel chan = null, ChromatogramPackage pack = null)
        {
            if (peak == null || !peak.IsPermanent)
            {
                return new PeakTuple[] { };
            }
            Channel channel = chan ?? peak.FindOwner<Channel>();
            ChromatogramPackage package = pack ?? peak.FindOwner<ChromatogramPackage>();

            if (package == null || channel == null)
            {
                return new PeakTuple[] { };
            }

            // false sorts before true, so runs from the current chromatogram come first, then
            // entries that have a peak, then the newest analyses first.
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose)
                .OrderBy(a => a.Chromatogram != package.Chromatogram)
                .ThenBy(a => a.Peak == null)
                .ThenByDescending(a => a.Chromatogram.AnalyseDate)
                .ToArray();
        }
    }

    /// <summary>
    /// Carries a gathered peak together with its channel and the package chromatogram it was taken
    /// from.
    /// </summary>
    public class CalibrationPeak
    {
        public Peak Peak { get; set; }
        public Channel Channel { get; set; }
        public Model.Chromatogram Chromatogram { get; set; }

        public CalibrationPeak(Peak peak, Channel channel, Model.Chromatogram chromatogram)
        {
            Peak = peak;
            Channel = channel;
            Chromatogram = chromatogram;
        }
    }
}
