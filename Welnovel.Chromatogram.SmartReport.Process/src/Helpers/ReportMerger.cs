/*
 * Merges slave report templates into a main smart report. Merge finds the master page, loads each
 * template marked IsSlave through SmartLoad and replaces the main script with the longest slave
 * script. Then, for each loaded report having pSlave pages, it merges the dictionary collections,
 * wraps each new pSlave page in a data band holding a subreport on the master page, and moves that
 * report's remaining pages across.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FastReport;
using FastReport.Data;
using FastReport.Utils;
using Welnovel.Chromatogram.FReport.Process;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public static class ReportMerger
    {
        public const string Band = "b";
        public const string SubReport = "sr";
        public const string SubReportMaster = "pMasterMainPage";
        public const string SubReportSlave = "pSlave";
        public const string MasterSign = "//Master";
        public const string SlaveSign = "//Slave";

        public static void Merge(this SmartReport<SmartReportSettings> mainReport, IList<ReportTemplate> templates)
        {
            // The master page is the first page whose name begins with pMasterMainPage, and it
            // must be a ReportPage.
            var mainReportPage = mainReport.Pages.OfType<PageBase>().FirstOrDefault(p => p.Name.StartsWith(SubReportMaster)) as ReportPage;
            // Nothing is merged without a master page, or when Settings.LoadSlaves is false while
            // Settings.SlaveVisible is true.
            if (mainReportPage == null || (!mainReport.Settings.LoadSlaves && mainReport.Settings.SlaveVisible))
            {
                return;
            }
            var subReports = LoadReports(templates.Where(t => t.IsSlave).ToArray());
            // Runs before any page check, so any loaded slave template replaces the main script
            // even if it has no pSlave pages.
            MergeScript(subReports.Select(sr => sr.Value).ToArray(), mainReport);
            for (int k = 0; k < subReports.Count; k++)
            {
                var subReport = subReports[k];
                var subReportPages = subReport.Value.Pages.OfType<ReportPage>().Where(p => p.Name.StartsWith(SubReportSlave)).ToArray();
                if (!subReportPages.Any())
                {
                    continue;
                }

                // Dictionaries are merged once per report that contributes slave pages, before its
                // pages move.
                MergeDictionaries(subReport.Value, mainReport);

                // Добавляем полосы со слейвами
                foreach (var subReportPage in subReportPages)
                {
                    // A page whose name the main report already has stays in its template, so an
                    // existing page, including one from an earlier template, wins.
                    if (mainReport.Pages.OfType<PageBase>().Any(p => p.Name == subReportPage.Name))
                    {
                        continue;
                    }

                    // Names derive from the page name: page pSlaveTablePeak gets band
                    // bpSlaveTablePeak and subreport srpSlaveTablePeak.
                    DataBand band = new DataBand { Name = Band + subReportPage.Name, Height = 25 };
                    // Detached from its template before joining the main report; subReportPages
                    // was copied with ToArray, so this removal does not disturb the loop.
                    subReport.Value.Pages.Remove(subReportPage);
                    SubreportObject subreport = new SubreportObject { Name = SubReport + subReportPage.Name, Dock = DockStyle.Fill };
                    subReportPage.Subreport = subreport;
                    subReportPage.BackPage = false;
                    band.AddChild(subreport);
                    mainReportPage.AddChild(band);
                    mainReport.Pages.Add(subReportPage);

                    subreport.ReportPage = subReportPage;
                    // Hidden as a standalone page; it is reached through the subreport object in
                    // the new band.
                    subReportPage.Visible = false;
                }

                // Добавляем сопутствующие страницы, которые не полосы
                foreach (var page in subReport.Value.Pages.OfType<ReportPage>().Where(p => !p.Name.StartsWith(SubReportSlave)).ToArray())
                {
                    mainReport.Pages.Add(page);
                }
            }
        }

        private static void MergeScript(SmartReport<SmartReportSettings>[] source, Report target)
        {
            if (source.Length == 0)
            {
                return;
            }

            // Aggregate keeps the longer text and, on a tie, the later report, so lengths 120,
            // 300, 300 select the third.
            var desired = source.Aggregate((c, n) => c.ScriptText.Length > n.ScriptText.Length ? c : n);
            if (desired == null)
            {
                return;
            }

            // The master and slave marker comments are removed wherever they occur, then the whole
            // main script is overwritten.
            string scriptText = desired.ScriptText
                .Replace(SlaveSign, "")
                .Replace(MasterSign, "");

            target.ScriptText = scriptText;
        }

        private static void MergeDictionaries(Report source, Report target)
        {
            MergeDictionary(source, target, report => report.Dictionary.Connections);
            MergeDictionary(source, target, report => report.Dictionary.DataSources);
            MergeDictionary(source, target, report => report.Dictionary.Parameters);
            MergeDictionary(source, target, report => report.Dictionary.SystemVariables);
            MergeDictionary(source, target, report => report.Dictionary.Totals);
        }

        private static void MergeDictionary(Report sourceReport, Report targetReport, Func<Report, FRCollectionBase> collectionGetter)
        {
            var sourceCollection = collectionGetter(sourceReport);
            var targetCollection = collectionGetter(targetReport);
            foreach (var item in sourceCollection.OfType<Base>().ToArray())
            {
                // Matching is by Name only. A source item is added when the target has no item of
                // that name; a same-named target item that is not a BusinessObjectDataSource stays
                // and the source item is not added.
                var problem = targetCollection.OfType<Base>().FirstOrDefault(src => src.Name == item.Name);
                if (problem == null || problem is BusinessObjectDataSource)
                {
                    BusinessObjectDataSource newSource = problem as BusinessObjectDataSource;
                    BusinessObjectDataSource oldSource = item as BusinessObjectDataSource;
                    // When both sides are business-object sources, no duplicate is added; instead
                    // every column in the target's tree, nested ones included, is enabled.
                    if (newSource != null && oldSource != null)
                    {
                        List<Column> newCols = new List<Column>();
                        List<Column> oldCols = new List<Column>();
                        oldSource.Columns.OfType<Column>().GetAllColumns(oldCols);
                        newSource.Columns.OfType<Column>().GetAllColumns(newCols);
                        foreach (var column in newCols)
                        {
                            column.Enabled = true;
                        }
                    }
                    else
                    {
                        targetCollection.Add(item);
                    }
                }
            }
        }

        private static void AdjustColumns(ColumnCollection existing, ColumnCollection source)
        {
            foreach (var column in source.OfType<Column>().ToArray())
            {
                var toModify = existing.OfType<Column>().FirstOrDefault(c => c.Name == column.Name);
                if (toModify == null)
                {
                    existing.Add(column);
                    continue;
                }
                if (!toModify.Enabled && column.Enabled)
                {
                    toModify.Enabled = true;
                }
                AdjustColumns(column.Columns, toModify.Columns);
            }
        }


        /// <summary>
        /// Depth-first pre-order flattening: each column precedes its own nested columns.
        /// </summary>
        private static void GetAllColumns(this IEnumerable<Column> columns, IList<Column> flat)
        {
            foreach (var column in columns)
            {
                flat.Add(column);
                column.Columns.OfType<Column>().GetAllColumns(flat);
            }
        }

        /// <summary>
        /// Each template's Data bytes are loaded into a new report and paired with the template Id,
        /// keeping template order.
        /// </summary>
        private static IList<KeyValuePair<string, SmartReport<SmartReportSettings>>> LoadReports(IList<ReportTemplate> templates)
        {
            List<KeyValuePair<string, SmartReport<SmartReportSettings>>> subReports =
                new List<KeyValuePair<string, SmartReport<SmartReportSettings>>>();

            foreach (var template in templates)
            {
                var subReport = new SmartReport<SmartReportSettings>();
                using (MemoryStream stream = new MemoryStream(template.Data))
                {
                    subReport.SmartLoad(stream);
                }

                subReports.Add(new KeyValuePair<string, SmartReport<SmartReportSettings>>(template.Id, subReport));
            }

            return subReports;
        }
    }
}
