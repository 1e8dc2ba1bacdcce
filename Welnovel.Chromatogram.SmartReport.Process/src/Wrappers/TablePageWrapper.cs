/*
 * Adds column handling to the page wrapper for table pages. After the base constructor has wrapped
 * the bands, FillColumns scans the first DataBandWrapper for text objects whose names start with
 * the header, data, total or extra total prefix. It pairs those objects by the name that remains
 * after the prefix, producing one ColumnWrapper per matched header. TotalIsVisible then drives the
 * band holding the totals through the first column that has one.
 */
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using FastReport;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class TablePageWrapper : PageWrapper, ITableElement
    {
        /// <summary>
        /// Two-letter name prefixes; ReplaceTablePrefix and ColumnWrapper.Id both strip exactly two
        /// characters, so the prefixes must stay two characters long.
        /// </summary>
        public const string TableHeader = "th";
        public const string TableData = "td";
        public const string TableTotal = "tt";
        public const string TableTotalEx = "te";

        private IList<ColumnWrapper> _columns;

        public TablePageWrapper(PageBase page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport)
            : base(page, parentDataBand, parentSubReport, parentReport)
        {
            FillColumns();
        }

        public IList<ColumnWrapper> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Compares names with their prefix removed: "thArea" and "tdArea" both become "Area" and
        /// match. Two null names also count as equal.
        /// </summary>
        private static bool IsNamesEquals(string n1, string n2)
        {
            var n11 = ReplaceTablePrefix(n1);
            var n22 = ReplaceTablePrefix(n2);
            return n11 == n22;
        }

        private static string ReplaceTablePrefix(string source)
        {
            if (source == null)
                return null;
            if (source.StartsWith(TableHeader)
                || source.StartsWith(TableData)
                || source.StartsWith(TableTotal)
                || source.StartsWith(TableTotalEx))
                return new string(source.Skip(2).ToArray());
            return source;
        }

        private void FillColumns()
        {
            // Columns is an empty list, not null, when the page has no DataBandWrapper.
            _columns = new List<ColumnWrapper>();
            var buttleBand = Bands.OfType<DataBandWrapper>().FirstOrDefault();
            if (buttleBand == null)
                return;

            var headers = buttleBand.Band
                .GetChildren<TextObject>()
                .Where(to => to.Name.StartsWith(TableHeader))
                .ToArray();
            var data = buttleBand.Band
                .GetChildren<TextObject>()
                .Where(to => to.Name.StartsWith(TableData))
                .ToArray();
            var total = buttleBand.Band
                .GetChildren<TextObject>()
                .Where(to => to.Name.StartsWith(TableTotal))
                .ToArray();
            var totalex = buttleBand.Band
                .GetChildren<TextObject>()
                .Where(to => to.Name.StartsWith(TableTotalEx))
                .ToArray();

            // TableBand is the parent of the first data object, taken only when that parent is a
            // DataBand; it stays null when there is no data object.
            if (data.Length != 0)
                TableBand = data[0].Parent as DataBand;

            // Column order follows header order. A header without a same-named data object is
            // skipped, data objects without a header get no column, and missing total or extra
            // total objects are passed as null. With duplicate suffixes the first match wins.
            foreach (var header in headers)
            {
                var localData = data.FirstOrDefault(d => IsNamesEquals(d.Name, header.Name));
                if (localData != null)
                {
                    var localTotal = total.FirstOrDefault(t => IsNamesEquals(t.Name, header.Name));
                    var localTotalEx = totalex.FirstOrDefault(t => IsNamesEquals(t.Name, header.Name));
                    _columns.Add(new ColumnWrapper(header, localData, localTotal, localTotalEx));
                }
            }
        }

        public DataBand TableBand { get; private set; }

        /// <summary>
        /// Reads and sets Visible on the BandBase found from the first column that has a total
        /// object. With no such column the getter gives false and the setter does nothing.
        /// </summary>
        public bool TotalIsVisible
        {
            get
            {
                var c = _columns.FirstOrDefault(col => col.Total != null);
                return c != null && c.Total.FindParent<BandBase>().Visible;
            }
            set
            {
                var c = _columns.FirstOrDefault(col => col.Total != null);
                if (c == null)
                    return;        
                c.Total.FindParent<BandBase>().Visible = value;
                RaisePropertyChanged("TotalIsVisible");
            }
        }

        protected override PageWrapper CreateInstance(ReportPage page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport)
        {
            return new TablePageWrapper(page, parentDataBand, parentSubReport, parentReport);
        }
    }
}
