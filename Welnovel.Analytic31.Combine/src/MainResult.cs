/*
 * Builds the main results section of a report from the combined peak data, either as one table
 * covering every chromatogram or as one table per chromatogram, chosen by a boolean setting.
 * GetReportSection stores the calculation name in a static field, reads the flags and dispatches
 * to one of two builders. Both builders drop peaks whose concentration is zero or NaN unless the
 * data preparation flag allows them, group peaks by chromatogram id, and fill each row through
 * GetColumnValue, which maps a column key to a peak property. In both, the column list starts with
 * the component name, followed by the columns parsed from the MainResultParams setting.
 */
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Panel.InstrumentInfo;
using Welnovel.ReportHelper;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class MainResult
    {
        public const string Id = "MainResult";
        public const int Version = 1;

        public const string MainResultParams = "MainResultParams";
        public const string MainResultOneSummaryTable = "MainResultOneSummaryTable";

        private const string Chromatogram = "Chromatogram";
        private const string Component = "Component";

        /// <summary>
        /// Static, so it holds whichever calculation name the latest GetReportSection call stored.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a fresh, inactive settings entry. The MainResultParams default holds two
        /// newline-separated lines, each a tab-separated key, format string and localized label,
        /// here Time and Conc at three decimals; the summary-table and new-page flags start off.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 4,

                IsActive = false,
                IsEnabled = true,

                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter {Name = MainResultParams, Value = $"Time\tF3\t{Properties.Resources.PeakParamTime}\n" + 
                                                                    $"Conc\tF3\t{Properties.Resources.PeakParamConc}",  Action = ActionId.MainResult, IsLock = true },
                    new Parameter {Name = MainResultOneSummaryTable, Value = false },
                    new Parameter {Name = "CommonNewPdfPage", Value = false},
                 }
            };
        }

        

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Stored first because the page-break and summary-table lookups below read it.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Id = Id,
                Name = Properties.Resources.MainResult,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
            };

            bool summaryTable = CombineBase.GetValue<bool>(settings.Calculations, _calcName, MainResultOneSummaryTable, false);
            reportSection.SubSections = summaryTable ? GetOneSubSection(data, settings) : GetSeveralSubSections(data, settings);
            return reportSection;
        }

        /// <summary>
        /// Builds one table whose rows are peaks from all chromatograms, each row prefixed by the
        /// chromatogram number and sample name, with groups taken in ascending chromatogram id
        /// order.
        /// </summary>
        private static List<ReportSubSection> GetOneSubSection(CombineData data, CombineSettings settings)
        {
            // GroupForColumns lists columns 0 and 1, the number and sample columns added below.
            var subSection = new ReportSubSection
            {
                Id = Id,
                Style = TableStyle.FourColumns,
                Table = new ReportTable(),
                SimpleHeaders = new List<string>(),
                GroupForColumns = new List<int> { 0, 1 }
            };

            // Inclusion turns on IsZeroOrNan of the concentration, e.g. peaks with Conc 0, NaN and
            // 1.2 keep only the last unless null components are output; the filtered form is a
            // lazy query, evaluated again each time it is enumerated.
            var peaks = (DataPreparation.IsOutputNullComponents) ? 
                data.AllPeaks : 
                data.AllPeaks.Where(p => !NumericExtension.IsZeroOrNan(p.Conc.Value));

            var peaksByChrom = peaks.GroupBy(p => p.ChromId).OrderBy(g => g.Key);
            var customColumns = new List<CustomTableColumn> { new CustomTableColumn { Key = Component, Name = Properties.Resources.CommonComponent } };
            customColumns.AddRange(CombineHelper.GetCustomColumns(settings, Id, MainResultParams));

            // The fixed columns are registered before any custom column, matching the order in
            // which cells are added to each row.
            subSection.AddKeyAndSimpleHeader("ChromatogramNumber", "#");
            subSection.AddKeyAndSimpleHeader("SampleName", Properties.Resources.CommonSample);

            //Ориганальное! из ревизии 58712, добавление + " " или " " - потому что в отчёт Excels с одинаковыми названиями на листах не сливаются и надо это исправить так как нечётные листы - вычленяются
            int iterator = 0;
            // Chromatograms missing from the package are skipped before iterator advances, so the
            // suffix alternation counts emitted groups only: with groups A, B (missing), C, sample
            // names of A get no suffix and those of C get a trailing space.
            foreach (var groupChrom in peaksByChrom)
            {
                var chrom = data.Package.AllChromatograms.FirstOrDefault(c => c.Id == groupChrom.Key);
                if (chrom == null)
                    continue;

                // Materialized to an array so the row loop walks a fixed snapshot of this
                // chromatogram's peaks.
                IEnumerable<PeakWrapper> peakWrappers = peaks.Where(p => p.ChromId == groupChrom.Key).ToArray();
                string addspace = (iterator % 2 == 0) ? "" : " ";
                foreach (var peak in peakWrappers)
                {
                    Cells newrow = new Cells();
                    newrow.AddCell(chrom.Number, "R");
                    newrow.AddCell(chrom.Sample.Name + addspace, "R");

                    foreach (var customColumn in customColumns)
                    {
                        // Headers are registered inside the row loop, so if every group is skipped
                        // the table gets only the number and sample headers.
                        subSection.AddKeyAndSimpleHeader(customColumn.Key, customColumn.Name);
                        // The column format goes both to GetColumnValue, where some keys round
                        // with it, and to the cell.
                        newrow.AddCell(GetColumnValue(peak, customColumn), customColumn.Round);
                    }
                    subSection.Table.Add(newrow);
                }
                iterator++;
            }

            return new List<ReportSubSection> { subSection };
        }

        /// <summary>
        /// Emits one subsection per chromatogram, in the order GroupBy first meets each
        /// chromatogram id, titled with number, analysis time, sample and, when the scheduler was
        /// active, the vial number.
        /// </summary>
        private static List<ReportSubSection> GetSeveralSubSections(CombineData data, CombineSettings settings)
        {
            var subSections = new List<ReportSubSection>();

            var peaks = (DataPreparation.IsOutputNullComponents) ? 
                data.AllPeaks : 
                data.AllPeaks.Where(p => !NumericExtension.IsZeroOrNan(p.Conc.Value));

            var peaksByChrom = peaks.GroupBy(p => p.ChromId);
            var customColumns = new List<CustomTableColumn> { new CustomTableColumn { Key = Component, Name = Properties.Resources.CommonComponent } };
            customColumns.AddRange(CombineHelper.GetCustomColumns(settings, Id, MainResultParams));

            foreach (var groupChrom in peaksByChrom)
            {
                var chrom = data.Package.AllChromatograms.FirstOrDefault(c => c.Id == groupChrom.Key);
                if (chrom == null)
                    continue;

                // Instrument details are parsed from the chromatogram's stored XML; the vial
                // number read here is shown only when the scheduler flag is set.
                var instrumentInfo = InstrumentInfo.FromString(chrom.InstrumentInfoXml);
                var vialNumber = instrumentInfo.VialSampleNumber;

                // Title shape: "#<number> – <yyyy-MM-dd HH:mm:ss> – <Sample label>: <name>",
                // optionally followed by " (<Vial label>: <n>)".
                string name = $"#{chrom.Number} – {chrom.AnalyseDate:yyyy-MM-dd HH:mm:ss} – ";
                name += $"{Properties.Resources.CommonSample}: {chrom.Sample.Name}";
                if (instrumentInfo.IsSchedulerActive)
                {
                    name += $" ({Properties.Resources.CommonVial}: {vialNumber})";
                }
                // The id carries the chromatogram number, so chromatograms with distinct numbers
                // get distinct subsection ids.
                var subSection = new ReportSubSection
                {
                    Id = $"Chromatogram{chrom.Number}",
                    Name = name,
                    Style = TableStyle.FourColumns,
                    Table = new ReportTable()
                };

                foreach (var peak in peaks.Where(p => p.ChromId == groupChrom.Key).ToArray())
                {
                    Cells newrow = new Cells();
                    foreach (var customColumn in customColumns)
                    {
                        subSection.AddKeyAndSimpleHeader(customColumn.Key, customColumn.Name);
                        newrow.AddCell(GetColumnValue(peak, customColumn), customColumn.Round);
                    }

                    subSection.Table.Add(newrow);
                }


                subSections.Add(subSection);
            }

            return subSections;
        }

        /// <summary>
        /// Maps one column key to the matching value of a single peak; keys not listed return null.
        /// </summary>
        private static object GetColumnValue(PeakWrapper peak, CustomTableColumn column)
        {
            string key = column.Key;

            switch (key)
            {
                case Component:  return peak.Name;
                case "Time"   :  return peak.Time;
                case "Index"  :  return peak.Index;
                case "Height" :  return peak.Height;
                case "Area"   :  return peak.Area;
                case "Standard": return peak.Standard;
                // Function and the NumN/ResN values are rounded here with the column format; the
                // other values are returned unrounded.
                case "Function": return  peak.Function.FuncToString(column.Round);
                case "Conc"   :  return peak.Conc.Value;
                case "Uncert" :  return peak.Conc.Delta;
                case "Unit"   :  return peak.Unit;
                case "Plates" :  return peak.Plates;
                case "Plates/m": return peak.PlatesPerMeter;
                case "Width h/2": return peak.Width;
                case "Asymmetry": return peak.Asymmetry;
                case "Resolution" : return peak.Resolution;
                case "SignalNoise": return peak.SignalNoise;
                case "Num0":
                case "Num1":
                case "Num2":
                case "Num3":
                case "Num4":
                case "Num5":
                case "Num6":
                case "Num7":
                case "Num8":
                case "Num9":
                    // The index is the digit after the prefix: "Num7" lowercases to "num7", strips
                    // to "7" and reads Doubles[7].
                    int index = System.Convert.ToInt32(key.ToLower().Replace("num", ""));
                    return peak.Doubles[index].Round(column.Round);
                case "Res0":
                case "Res1":
                case "Res2":
                case "Res3":
                case "Res4":
                case "Res5":
                case "Res6":
                case "Res7":
                case "Res8":
                case "Res9":
                    // Same scheme over Results: "Res2" reads Results[2].
                    int indexRes = System.Convert.ToInt32(key.ToLower().Replace("res", ""));
                    return peak.Results[indexRes].Round(column.Round);
                case "Detector":  return peak.Detector;
                default: return null;
            }
        }

        /// <summary>
        /// Aggregate variant for a set of peaks: descriptive keys come from the first peak, while
        /// RsdTime, RsdArea and RsdHeight compute the relative standard deviation of that property
        /// over all peaks through CalcRsd and round it with the column format.
        /// </summary>
        private static object GetColumnValue(IEnumerable<PeakWrapper> peaks, CustomTableColumn column)
        {
            string key = column.Key;
            PeakWrapper peakFirst = peaks.FirstOrDefault();

            switch (key)
            {
                case Component:       return peakFirst.Name;
                // Yields an empty string when there is no first peak or its Standard is null.
                case "Standard":      return peakFirst?.Standard  ?? "";
                // Function, Range and Range% return null for an empty set, otherwise the first
                // peak's value formatted or rounded with the column format.
                case "Function":      var peakFunction = peaks.FirstOrDefault();
                                      if (peakFunction == null)
                                          return null;
                                      return peakFunction.Function.FuncToString(column.Round);
                case "Range":         var peak = peaks.FirstOrDefault();
                                      if (peak == null)
                                          return null;
                                      return peak.Range.Round(column.Round);
                case "Range%":        var peakPercent = peaks.FirstOrDefault();
                                      if (peakPercent == null)
                                          return null;
                                      return peakPercent.RangePercent.Round(column.Round);
                case "RsdTime":       return peaks.Select(p => p.Time).CalcRsd().Round(column.Round);
                case "RsdArea":       return peaks.Select(p => p.Area).CalcRsd().Round(column.Round);
                case "RsdHeight":     return peaks.Select(p => p.Height).CalcRsd().Round(column.Round);
                default: return null;
            }
        }
    }
}
