/*
 * Focuses and selects a DataGrid cell as soon as the left mouse button goes down on it. Setting
 * the attached IsSingleClickEdit flag to true adds one shared implicit DataGridCell style to that
 * grid's resources. The style's event setter then calls the handler for every cell in the grid.
 * Setting the flag to false removes that resource again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers {
    public static class DataGridSingleClickEditBehavior {
        #region Constructor

        /// <summary>
        /// Runs once, so every grid that opts in shares the same Style object built here.
        /// </summary>
        static DataGridSingleClickEditBehavior() {
            IsSingleClickEditProperty = DependencyProperty.RegisterAttached("IsSingleClickEdit", typeof (bool), 
                typeof (DataGridSingleClickEditBehavior),
                new UIPropertyMetadata(false, OnIsSingleClickEditChanged));

            DataGridCellStyle = new Style(typeof (DataGridCell));
            DataGridCellStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnDataGridCellPreviewMouseLeftButtonDown)));
        }

        #endregion

        #region Attached Properties

        public static readonly DependencyProperty IsSingleClickEditProperty;

        public static bool GetIsSingleClickEdit(DataGrid dataGrid) {
            return (bool)dataGrid.GetValue(IsSingleClickEditProperty);
        }

        public static void SetIsSingleClickEdit(DataGrid dataGrid, bool value) {
            dataGrid.SetValue(IsSingleClickEditProperty, value);
        }

        private static void OnIsSingleClickEditChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e) {
            var dataGrid = depObj as DataGrid;
            if (dataGrid == null)
                return;

            if (!(e.NewValue is bool))
                return;

            // The style is keyed by type, so it applies implicitly to the grid's cells. The grid
            // must not already hold a DataGridCell-keyed resource, because Add refuses a duplicate
            // key.
            if ((bool)e.NewValue) 
                dataGrid.Resources.Add(typeof(DataGridCell), DataGridCellStyle);
            else
                dataGrid.Resources.Remove(typeof(DataGridCell));
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// This is a preview event, so the handler runs before the cell handles the press. Cells
        /// that are already editing or are read-only are skipped.
        /// </summary>
        private static void OnDataGridCellPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var cell = sender as DataGridCell;
            if (cell == null)
                return;

            if (cell.IsEditing || cell.IsReadOnly)
                return;

            if (!cell.IsFocused)
                cell.Focus();

            var dataGrid = FindVisualParent<DataGrid>(cell);
            if (dataGrid == null)
                return;

            // Selection follows the grid's mode: in FullRow mode the containing row is selected,
            // otherwise the cell itself.
            if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow) {
                if (!cell.IsSelected)
                    cell.IsSelected = true;
            } else {
                var row = FindVisualParent<DataGridRow>(cell);
                if (row != null && !row.IsSelected)
                    row.IsSelected = true;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Starts with the element itself and climbs visual parents. A parent that is not a
        /// UIElement ends the walk and returns null.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement {
            while (element != null) {
                var correctlyTyped = element as T;
                if (correctlyTyped != null)
                    return correctlyTyped;

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return default( T );
        }
        #endregion

        #region Fields

        private static readonly Style DataGridCellStyle;

        #endregion
    }
}
