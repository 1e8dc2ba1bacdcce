/*
 * Treats a data band as a table by grouping its text objects into columns by name. The prefix th,
 * td, tt or te marks the part a cell plays, and the rest of the name links the parts of one
 * column. One ColumnWrapper is built for each td object, so cells with no matching td are dropped
 * and any missing part is passed as null. TotalIsVisible switches the band that holds the first
 * column with a total cell.
 */
using System.Collections.Generic;
using FastReport;
using System.Linq;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class TableBandWrapper : DataBandWrapper, ITableElement
    {
        #region Nested types

        public const string TableBandId = "TableBand";
        
        #endregion

        private IList<ColumnWrapper> _columns;

        #region Constructors

        public TableBandWrapper(DataBand band)
            : base(band)
        {
            // Runs after the base constructor, so the nested band wrappers already exist when the
            // columns are collected.
            FillColumns();
        }
        #endregion

        private void FillColumns()
        {
            _columns = new List<ColumnWrapper>();
            var th = Band.GetChildren<TextObject>().Where(to => to.Name.StartsWith("th")).ToArray();
            var td = Band.GetChildren<TextObject>().Where(to => to.Name.StartsWith("td")).ToArray();
            var tt = Band.GetChildren<TextObject>().Where(to => to.Name.StartsWith("tt")).ToArray();
            var te = Band.GetChildren<TextObject>().Where(to => to.Name.StartsWith("te")).ToArray();
            _columns = new List<ColumnWrapper>();
            foreach (var data in td)
            {
                // When several cells share a suffix, the first match wins. For example, tdArea is
                // paired with thArea, ttArea and teArea.
                var header = th.FirstOrDefault(h => IsNamesEquals(h.Name, data.Name));
                var total = tt.FirstOrDefault(t => IsNamesEquals(t.Name, data.Name));
                var stat = te.FirstOrDefault(t => IsNamesEquals(t.Name, data.Name));
                _columns.Add(new ColumnWrapper(header, data, total, stat));
            }
        }

        private static bool IsNamesEquals(string n1, string n2)
        {
            var sn1 = ReplaceTablePrefix(n1);
            var sn2 = ReplaceTablePrefix(n2);
            return sn1 == sn2;
        }

        private static string ReplaceTablePrefix(string source)
        {
            // Removes the two-letter prefix for the four known prefixes; any other name is
            // compared whole, and two nulls compare as equal.
            return source == null ? null : (source.StartsWith("th") || source.StartsWith("td") || source.StartsWith("tt") || source.StartsWith("te") ? new string(source.Skip(2).ToArray()) : source);
        }

        #region Public properties

        public IList<ColumnWrapper> Columns
        {
            get { return _columns; }
        }

        public bool TotalIsVisible
        {
            get
            {
                if (Columns == null)
                    return false;
                var totalColumn = Columns.FirstOrDefault(c => c.Total != null);
                // Visibility is taken from the band that ControlFinder finds as the parent of the
                // first total cell. The result is false when no column has a total cell.
                return totalColumn != null && Helpers.ControlFinder.FindParent<BandBase>(totalColumn.Total).Visible;
            }
            set
            {
                // When no column has a total cell, the setter changes nothing and raises no
                // notification.
                if (Columns == null)
                    return;
                var totalColumn = Columns.FirstOrDefault(c => c.Total != null);
                if (totalColumn == null)
                    return;
                Helpers.ControlFinder.FindParent<BandBase>(totalColumn.Total).Visible = value;
                RaisePropertyChanged("TotalIsVisible");
            }
        }

        #endregion

    }
}
