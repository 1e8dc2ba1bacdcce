/*
 * Turns a repeatability result into report subsections. ToReport first adds a title section. It
 * then places average tables whose names start with the normalization channel id first.
 * GetResultAverageTables builds one subsection per table name, with one column per chromatogram
 * plus average, acceptability, limit and rating. Messages given before the tables are attached to
 * the title section. Messages given after are attached to the last table section, or to the title
 * when no tables were produced.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations {

  public struct RepeatabilityReportConfig : IRepeatabilityReportConfig {
    public CompositionCalculationType CalculationType { get; set; }
    public DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; set; }
    public string RoundFormat { get; set; }
  }

  public static class RepeatabilityReportHelper {

    public static IEnumerable<ReportSubSection> ToReport(this IRepeatabilityResult result,
                                                         string addId, string name,
                                                         IRepeatabilityReportConfig config,
                                                         Cells beforeMessages, Welnovel.ReportHelper.Cells afterMessages = null) {
      List<ReportSubSection> list = new List<ReportSubSection>();
      string title = Resources.CommonRepeatability;
      if ( string.IsNullOrEmpty(name) == false )
        title = title + " " + name;
      ReportSubSection titleSection = new ReportSubSection() {
        Id = "Rep" + addId,
        Name = title,
        Messages = new Welnovel.ReportHelper.Cells()
      };
      list.Add(titleSection);

      var normid = result.NormalizationChannelId;
      // OrderByDescending on a bool sorts true first, so tables for the normalization channel
      // lead. The sort is stable, so the remaining tables keep their incoming order.
      var avgTables = result.AverageTables.OrderByDescending(table => table.TableName.StartsWith(normid));

      var tabs = avgTables.GetResultAverageTables(addId, config); //с усреднениями по хроматограммам
      list.AddRange(tabs);

      if ( beforeMessages != null && beforeMessages.Count() > 0 ) {
        foreach ( var message in beforeMessages )
          titleSection.Messages.Add(message);
      }
      if ( afterMessages != null && afterMessages.Count() > 0 ) {
        // Falls back to the title section when every group was empty and no table section was
        // created.
        ReportSubSection lastTableSection = tabs.Count() > 0 ? tabs.LastOrDefault() : titleSection;
        foreach ( var message in afterMessages )
          lastTableSection.Messages.Add(message);
      }
      return list;
    }

    private static IEnumerable<ReportSubSection> GetResultAverageTables(this IEnumerable<AverageTable<DistCommonFraction>> tables,
                                                                        string addId, IRepeatabilityReportConfig config) {
      // When ReportExt.IsNotRound is set, the round-trip format "R" replaces the configured
      // rounding.
      string format = ReportExt.IsNotRound ? "R" : config.RoundFormat;
      List<ReportSubSection> list = new List<ReportSubSection>();
      string headerS = Resources.CommonComponent + "\\";
      if ( config.CalculationType == CompositionCalculationType.ByGroups ) {
        headerS += Resources.CommonGroup;
      } else {
        headerS += Resources.CommonFraction;
      }
      // Tables sharing a TableName are merged into one report table, and their chromatogram
      // columns are concatenated.
      foreach ( var tableGroup in tables.GroupBy(t => t.TableName) ) {
        var headerBase = new List<string>();
        headerBase.Add(headerS);
        // nums and uids are read in the same table order, so column n is headed by nums[n] and
        // filled by matching uids[n].
        int[] nums = tableGroup.SelectMany(t => t.ChromatogramNumbers).ToArray();
        string[] uids = tableGroup.SelectMany(t => t.ChromatogramUids).ToArray();
        headerBase.AddRange(nums.Select(num => string.Format("#{0}", num)));
        headerBase.Add(Resources.CommonAverage);
        headerBase.Add(Resources.Distillation_Repeatability_Acceptability);
        headerBase.Add(Resources.Distillation_Repeatability_RepeatabilityLimit);
        headerBase.Add(Resources.Distillation_Repeatability_AccepatbleRating);

        // AdditionalHeaders repeats the group name once per column. With 3 chromatograms,
        // headerBase has 1 + 3 + 4 = 8 entries, so header holds 8 copies.
        var header = Enumerable.Repeat(tableGroup.Key, headerBase.Count).ToList();

        ReportTable table = new ReportTable();
        int count = nums.Count();
        double[] sums = new double[count];
        double avgSum = 0.0;

        //comparer for fractions in table
        Calculations.SortCTFComparer comparer = new SortCTFComparer(config.ComponentFractionSortingMode);

        //по строкам для разных компонент
        foreach ( var fractionInstances in tableGroup.SelectMany(t => t).OrderBy(f => f.SortData, comparer) ) {
          Cells row = new Cells();
          row.AddCell(fractionInstances.Name, "R");

          //по столбцам компонент
          for ( int n = 0; n < count; n++ ) {
            var uid = uids[n];
            // Cells are matched by chromatogram uid, not slot position. A fraction missing for
            // that uid prints 0.0, and if a uid repeats, the first match wins.
            var fre = fractionInstances?.ChromaFractions.FirstOrDefault(f => (f != null) && ((f.ChromatogramUid == uid)));
            double val;
            val = (fre != null) ? fre.CommonConcentration : 0.0;
            row.AddCell(val, format);
            sums[n] += val;
          }
          //последний столбец - среднее
          row.AddCell(fractionInstances.AvgConcentration, format);
          // The average column's total is the sum of the row averages, accumulated alongside the
          // per-chromatogram column sums.
          avgSum += fractionInstances.AvgConcentration;

          string ratingS;
          Cell acceptabilityCell, limitCell;
          if ( fractionInstances.IsValidRepeatabilityLimit ) {
            // Only a strictly greater acceptability is flagged; a value equal to the limit rates
            // as acceptable.
            if ( fractionInstances.Acceptability > fractionInstances.RepeatabilityLimit ) {
              acceptabilityCell = new Cell(fractionInstances.Acceptability, CellStyle.DataWarning, format);
              ratingS = Resources.Distillation_Repeatability_Unacceptable;
            } else {
              acceptabilityCell = new Cell(fractionInstances.Acceptability, CellStyle.Data, format);
              ratingS = Resources.Distillation_Repeatability_Acceptable;
            }
            limitCell = new Cell(fractionInstances.RepeatabilityLimit, format);
          } else {
            acceptabilityCell = new Cell("- ", CellStyle.DataNotApplicable, "R");
            limitCell = new Cell("- ", CellStyle.DataNotApplicable, "R");
            ratingS = Resources.Distillation_Repeatability_Unnormed;
          }
          row.AddCell(acceptabilityCell);
          row.AddCell(limitCell);
          row.AddCell(ratingS, "R");

          table.Add(row);
        }
        // A group that produced no rows adds no subsection. Otherwise a totals row is appended,
        // with blanks under the three rating columns, so its cell count matches the header.
        if ( table.Any() ) {
          //строка с суммами
          Cells rowS = new Cells();
          rowS.AddCell(Resources.CommonTotal, CellStyle.Sum, "R");
          foreach ( var sum in sums )
            rowS.AddCell(sum, format);
          rowS.AddCell(avgSum, format);
          rowS.AddCell("", "R");
          rowS.AddCell("", "R");
          rowS.AddCell("", "R");
          table.Add(rowS);
          list.Add(new ReportSubSection() {
            Id = "Rep" + addId,
            Table = table,
            Style = TableStyle.Thin,
            SimpleHeaders = headerBase,
            AdditionalHeaders = header
          });
        }
      }
      return list;
    }
  }
}
