/*
 * Holds a column's display index and width, with the width kept as a string through GuiUtils. The
 * values are applied back to a column, or captured once as the column's default.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ColumnAttrBase
    {
        public int DisplayIndex { get; set; }

        public string Width { get; set; }

        public void ApplyToColumn(DataGridColumn dataGridColumn, int maxIndex)
        {
            // Clamps the index into 0..maxIndex: with maxIndex 4, a stored 7 becomes 4 and a
            // stored -2 becomes 0.
            dataGridColumn.DisplayIndex = Math.Max(0, Math.Min(DisplayIndex, maxIndex));
            dataGridColumn.Width = GuiUtils.ToDataGridLength(Width);
        }

        public static void CreateDefaultValue(DataGridColumn column)
        {
            ColumnAttrBase value = ColumnExtension.GetDefaultAttr(column);
            // The first snapshot is kept, and later calls never overwrite it.
            if (value == null)
            {
                value = new ColumnAttrBase();
                value.DisplayIndex = column.DisplayIndex;
                value.Width = GuiUtils.FromDataGridLength(column.Width);
                ColumnExtension.SetDefaultAttr(column, value);
            }
        }
    }
}
