using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Grid and DataGrid helpers used by the views: fixed widths, minimum sizes of rows and columns
    /// (the limit a splitter cannot pass), stored sizes back to GridLength, and resetting a grid's
    /// items while a cell may still be in edit.
    /// </summary>
    public static class GridExtension
    {
        public static void SetWidth(ColumnDefinition definition, double width)
        {
            definition.Width = new GridLength(width);
        }

        public static void SetHeight(this RowDefinition definition, double height)
        {
            definition.Height = new GridLength(height);
        }

        public static void SetLimit(this RowDefinition definition, double limit)
        {
            definition.MinHeight = limit;
        }

        public static void SetLimit(this ColumnDefinition definition, double limit)
        {
            definition.MinWidth = limit;
        }

        public static GridLength ToGridLength(this double value)
        {
            return new GridLength(value);
        }

        /// <summary>
        /// Ends any edit first: changing the items of a DataGrid during an edit transaction throws.
        /// </summary>
        public static void SafeSetItemSource(this DataGrid dataGrid, IEnumerable items)
        {
            dataGrid.CancelEdit(DataGridEditingUnit.Cell);
            dataGrid.CancelEdit(DataGridEditingUnit.Row);
            if (ReferenceEquals(dataGrid.ItemsSource, items))
                dataGrid.Items.Refresh();
            else
                dataGrid.ItemsSource = items;
        }
    }
}
