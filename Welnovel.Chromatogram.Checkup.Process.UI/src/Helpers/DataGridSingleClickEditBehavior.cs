/*
 * Adds an attached bool property for a DataGrid. While it is true, the grid's resources hold a
 * shared cell style whose event setter runs a handler on each left mouse press on a cell. The
 * handler focuses the cell and selects it, or its row when the grid selects full rows. Setting the
 * property back to false removes that style, so the handler stops running.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Checkup.Process.UI.Helpers
{
    public static class DataGridSingleClickEditBehavior
    {
        /// <summary>
        /// Built once in the static constructor and shared by every grid that turns the property
        /// on.
        /// </summary>
        private static readonly Style DataGridCellStyle;

        static DataGridSingleClickEditBehavior()
        {
            DataGridCellStyle = new Style(typeof(DataGridCell));

            DataGridCellStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnDataGridCellPreviewMouseLeftButtonDown)));
        }

        public static bool GetIsSingleClickEdit(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(IsSingleClickEditProperty);
        }

        public static void SetIsSingleClickEdit(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(IsSingleClickEditProperty, value);
        }

        public static readonly DependencyProperty IsSingleClickEditProperty = DependencyProperty.RegisterAttached(
            "IsSingleClickEdit", typeof(bool), typeof(DataGridSingleClickEditBehavior),
            new UIPropertyMetadata(false, OnIsSingleClickEditChanged));

        /// <summary>
        /// A style keyed by typeof(DataGridCell) is the implicit style for every cell inside that
        /// grid. Turning the property off removes any cell style under that key, even one this
        /// class did not add.
        /// </summary>
        private static void OnIsSingleClickEditChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = depObj as DataGrid;
            if (dataGrid == null)
                return;

            if (!(e.NewValue is bool))
                return;

            if ((bool)(e.NewValue))
            {
                dataGrid.Resources.Add(typeof(DataGridCell), DataGridCellStyle);
            }
            else
            {
                dataGrid.Resources.Remove(typeof(DataGridCell));
            }
        }

        /// <summary>
        /// Cells that are already editing or read-only are left alone. The event is never marked
        /// handled, so the grid still gets the click after this runs.
        /// </summary>
        private static void OnDataGridCellPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var cell = sender as DataGridCell;

            if (cell == null)
                return;

            if (cell.IsEditing || cell.IsReadOnly)
                return;

            if (!cell.IsFocused)
            {
                cell.Focus();
            }

            var dataGrid = FindVisualParent<DataGrid>(cell);

            if (dataGrid == null)
                return;

            // In Cell or CellOrRowHeader mode only the clicked cell is selected. In FullRow mode
            // the row that holds it is selected instead.
            if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                if (!cell.IsSelected)
                    cell.IsSelected = true;
            }
            else
            {
                var row = FindVisualParent<DataGridRow>(cell);

                if ((row != null) && !row.IsSelected)
                {
                    row.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Starts with the element itself. It returns null when it reaches the root, or a parent
        /// that is not a UIElement, before finding a match.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            while (element != null)
            {
                var correctlyTyped = element as T;

                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }
    }
}
