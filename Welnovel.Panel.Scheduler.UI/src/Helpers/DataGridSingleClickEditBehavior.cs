/*
 * Adds an attached boolean property for DataGrid. When it is true, a left mouse press on a cell
 * that is neither editing nor read-only focuses that cell and selects it, or selects its row when
 * the grid selects full rows. Turning the property on gives the grid a cell style that carries a
 * PreviewMouseLeftButtonDown event setter. It then watches CellStyle so that styles assigned later
 * get the same setter. The click handler walks up the visual tree to reach the owning grid and
 * row.
 */
namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public static class DataGridSingleClickEditBehavior
    {
        /// <summary>
        /// Registers the attached property with a false default and the change callback. It also
        /// builds the shared cell style for grids that have no CellStyle of their own when the
        /// property turns on.
        /// </summary>
        static DataGridSingleClickEditBehavior()
        {
            IsSingleClickEditProperty = DependencyProperty.RegisterAttached(
                "IsSingleClickEdit",
                typeof(bool),
                typeof(DataGridSingleClickEditBehavior),
                new UIPropertyMetadata(false, OnIsSingleClickEditChanged));
            DatagridCellStyle = new Style(typeof(DataGridCell));
            DatagridCellStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DataGridCellPreviewMouseLeftButtonDown)));
        }

        /// <summary>
        /// One instance serves all grids, so its click setter is added once in the static
        /// constructor and is not added again in the change callback.
        /// </summary>
        private static readonly Style DatagridCellStyle;
        public static readonly DependencyProperty IsSingleClickEditProperty;

        public static bool GetIsSingleClickEdit(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(IsSingleClickEditProperty);
        }

        public static void SetIsSingleClickEdit(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(IsSingleClickEditProperty, value);
        }

        private static void OnIsSingleClickEditChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a DataGrid and new values that are not bool are ignored.
            var dg = depObj as DataGrid;
            if (dg == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                var current = dg.CellStyle;
                // An existing style is kept as BasedOn so its own setters still apply, and the
                // click setter goes on the new derived style. With no existing style, the shared
                // style already holds the setter.
                var style = current == null ? DatagridCellStyle : new Style(typeof(DataGridCell), current);
                if (current != null)
                {
                    style.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DataGridCellPreviewMouseLeftButtonDown)));
                }

                dg.CellStyle = style;
                var dpd = DependencyPropertyDescriptor.FromProperty(DataGrid.CellStyleProperty, typeof(DataGrid));
                // The handler runs only when CellStyle changes after this point, so each later
                // assigned style gets the click setter; the style set at this moment is covered above.
                dpd.AddValueChanged(
                    dg,
                    (sender, args) =>
                    {
                        // Reads the grid's style at the moment the descriptor reports a change,
                        // and a null style is left as it is.
                        var s = dg.CellStyle;
                        if (s != null)
                        {
                            s.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DataGridCellPreviewMouseLeftButtonDown)));
                        }
                    });
            }
            else
            {
                var s = dg.CellStyle;
                if (s != null)
                {
                    s.Setters.Remove(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DataGridCellPreviewMouseLeftButtonDown)));
                }
            }
        }

        private static void DataGridCellPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returns early for senders that are not cells, for cells already in edit mode and for
            // read-only cells, so the grid's default mouse handling goes on unchanged for them.
            var cell = sender as DataGridCell;
            if (cell == null)
            {
                return;
            }

            if (cell.IsEditing)
            {
                return;
            }

            if (cell.IsReadOnly)
            {
                return;
            }

            if (!cell.IsFocused)
            {
                cell.Focus();
            }

            var dataGrid = FindVisualParent<DataGrid>(cell);
            if (dataGrid != null)
            {
                // In the Cell and CellOrRowHeader selection units the cell itself is selected,
                // while in FullRow the row that holds it is selected instead.
                if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    if (!cell.IsSelected)
                    {
                        cell.IsSelected = true;
                    }
                }
                else
                {
                    var row = FindVisualParent<DataGridRow>(cell);
                    if (row != null && !row.IsSelected)
                    {
                        row.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// The walk starts at the element itself, so an element that is already a T is returned as
        /// it is. It ends with null at the tree root or at a parent that is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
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
