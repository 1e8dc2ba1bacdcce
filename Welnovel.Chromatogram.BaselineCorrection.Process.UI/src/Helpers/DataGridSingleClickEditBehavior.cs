/*
 * Adds an attached property to DataGrid. When it is set to true, the grid's resources get a shared
 * implicit DataGridCell style whose event setter handles PreviewMouseLeftButtonDown. On a left
 * press on an editable cell that is not already editing, the handler focuses the cell and then
 * selects either the cell or its whole row, depending on the grid's SelectionUnit. Setting the
 * property back to false removes the style again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.UI.Helpers
{
    public static class DataGridSingleClickEditBehavior
    {
        #region Fields

        /// <summary>
        /// One style instance, shared by every grid that turns the behaviour on.
        /// </summary>
        private static readonly Style DataGridCellStyle;
        public static readonly DependencyProperty IsSingleClickEditProperty;
        #endregion Fields

        #region Constructors

        // Note that static constructors are called before IsSingleClickEditProperty or 
        // CellStyle are accessed.
        static DataGridSingleClickEditBehavior()
        {
            IsSingleClickEditProperty =
            DependencyProperty.RegisterAttached("IsSingleClickEdit",
              typeof(bool), typeof(DataGridSingleClickEditBehavior),
              new UIPropertyMetadata(false, OnIsSingleClickEditChanged));

            DataGridCellStyle = new Style(typeof(DataGridCell));

            DataGridCellStyle.Setters.Add(new EventSetter
            {
                Event = UIElement.PreviewMouseLeftButtonDownEvent,
                Handler = new MouseButtonEventHandler(OnDataGridCellPreviewMouseLeftButtonDown)
            });
        }

        #endregion Constructors

        #region Properties

        public static bool GetIsSingleClickEdit(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(IsSingleClickEditProperty);
        }
        public static void SetIsSingleClickEdit(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(IsSingleClickEditProperty, value);
        }

        #endregion Properties

        #region Methods

        private static void OnIsSingleClickEditChanged(
            DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = depObj as DataGrid;

            // Only DataGrids are handled, and the property is ignored on other elements; the
            // callback runs only when the value actually changes, so setting true twice adds the
            // style once.
            if (dataGrid == null || !(e.NewValue is bool))
                return;

            if ((bool)e.NewValue)
            {
                dataGrid.Resources.Add(typeof(DataGridCell), DataGridCellStyle);
            }
            else
            {
                // Removal is by type key, so any implicit DataGridCell style in this grid's own
                // resources goes with it, including one not added here.
                dataGrid.Resources.Remove(typeof(DataGridCell));
            }
        }

        #endregion Methods

        // This is the method that responds to the PreviewMouseLeftButtonDown event.
        private static void OnDataGridCellPreviewMouseLeftButtonDown(object sender,
          MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            // Cells that are being edited or are read-only keep their normal click handling.
            if (cell == null || cell.IsEditing || cell.IsReadOnly)
                return;

            if (!cell.IsFocused)
            {
                cell.Focus();
            }

            // e.Handled is never set, so after focus and selection change the press still
            // continues to the grid's own handling.
            DataGrid dataGrid = FindVisualParent<DataGrid>(cell);

            if (dataGrid == null)
                return;

            // In FullRow mode selection goes through the containing row; the other modes select
            // the clicked cell itself.
            if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                if (!cell.IsSelected)
                    cell.IsSelected = true;
            }
            else
            {
                DataGridRow row = FindVisualParent<DataGridRow>(cell);
                if (row != null && !row.IsSelected)
                {
                    row.IsSelected = true;
                }
            }
        }

        // Utility method that finds a parent control of a given type.
        private static T FindVisualParent<T>(UIElement element)
          where T : UIElement
        {
            // The walk starts with the element itself, so a T passed in is returned unchanged; it
            // ends with null at the root or at a parent that is not a UIElement.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
    }
}
