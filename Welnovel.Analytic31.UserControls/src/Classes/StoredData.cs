/*
 * Layout of all columns of a DataGrid plus the sort string, as serialized by
 * DataGridWithStoreSort. FromDataGrid captures one ColumnAttr per column. ApplyToDataGrid writes
 * saved entries back by Id, and ResetToDefault writes the defaults kept on each column instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class StoredData
    {
        public StoredData()
        {
            ColumnAttrs = new List<ColumnAttr>();
        }

        public string SortInformation { get; set; }

        public List<ColumnAttr> ColumnAttrs { get; set; }

        /// <summary>
        /// Throws through ColumnAttr.GetId when a column has neither a SortMemberPath nor a
        /// binding.
        /// </summary>
        public static StoredData FromDataGrid(DataGrid dataGrid)
        {
            var retVal = new StoredData();
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                ColumnAttr value = ColumnAttr.FromColumn(column);
                retVal.ColumnAttrs.Add(value);
            }

            return retVal;
        }

        public void ApplyToDataGrid(DataGrid dataGrid)
        {
            if (!ColumnAttrs.Any())
                return;

            // The highest valid display index, used to clamp stored values when the grid now has
            // fewer columns.
            var max = dataGrid.Columns.Count - 1;
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                var id = ColumnAttr.GetId(column);
                var attr = ColumnAttrs.FirstOrDefault(a => a.Id == id);
                // Columns with no saved entry, such as ones added since saving, keep their current
                // layout.
                if (attr != null)
                    attr.ApplyToColumn(column, max);
            }
        }

        public void ResetToDefault(DataGrid dataGrid)
        {
            // The saved entries are only checked for emptiness here; the values applied come from
            // ColumnExtension.
            if (!ColumnAttrs.Any())
                return;

            var max = dataGrid.Columns.Count - 1;
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                ColumnAttrBase value = ColumnExtension.GetDefaultAttr(column);
                if (value != null)
                    value.ApplyToColumn(column, max);
            }
        }
    }
}
