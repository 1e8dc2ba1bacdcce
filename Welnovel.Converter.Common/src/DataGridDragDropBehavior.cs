/*
 * Adds an attached IsDragDropable property that lets the selected rows of a DataGrid be dragged
 * out as a copy. Each enabled grid gets a DataGridFlags entry shared by its mouse and edit
 * handlers. A left press on a selected row arms a drag. A mouse move with the button held then
 * raises the bubbling GetData routed event so a handler can supply the data object. A release
 * without a move puts the clicked cell into edit mode instead. While a cell is being edited,
 * presses do not arm.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.Common
{
    public static class DataGridDragDropBehavior
    {
        /// <summary>
        /// Bubbling, so a handler on the grid or any ancestor can fill GetDataEventArgs.Data; if
        /// none does, no drag starts.
        /// </summary>
        public static RoutedEvent GetDataEvent = EventManager.RegisterRoutedEvent("GetData",
                                                                                      RoutingStrategy.Bubble,
                                                                                      typeof (GetDataEventHandler),
                                                                                      typeof (DataGrid));

        /// <summary>
        /// Holds per-grid state while IsDragDropable is true on that grid; the handlers index it
        /// directly, which holds because they are attached only while the entry exists.
        /// </summary>
        private static readonly Dictionary<DataGrid, DataGridFlags> DataGridFlagsDictionary = new Dictionary<DataGrid, DataGridFlags>();

        public static readonly DependencyProperty IsDragDropableProperty = DependencyProperty.RegisterAttached("IsDragDropable", typeof (bool), typeof (DataGridDragDropBehavior), new FrameworkPropertyMetadata(false, IsDragDropableChangedCallBack));

        /// <summary>
        /// Named for the GetData event so XAML can attach handlers to it as an attached event;
        /// elements other than DataGrid are ignored.
        /// </summary>
        public static void AddGetDataHandler(DependencyObject d, GetDataEventHandler handler)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            dataGrid.AddHandler(GetDataEvent, handler);
        }

        public static void RemoveGetDataHandler(DependencyObject d, GetDataEventHandler handler)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            dataGrid.RemoveHandler(GetDataEvent, handler);
        }

        public static void SetIsDragDropable(UIElement element, bool value)
        {
            element.SetValue(IsDragDropableProperty, value);
        }

        public static bool GetIsDragDropable(UIElement element)
        {
            return (bool) element.GetValue(IsDragDropableProperty);
        }

        /// <summary>
        /// Runs only when the value actually changes, so a grid is not added to the dictionary
        /// twice; setting the property on anything but a DataGrid throws.
        /// </summary>
        private static void IsDragDropableChangedCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = dependencyObject as DataGrid;

            if (dataGrid == null)
            {
                throw new Exception("Target object must be a DataGrid.");
            }

            if ((bool)e.NewValue == true)
            {
                DataGridFlagsDictionary.Add(dataGrid, new DataGridFlags());
                dataGrid.AllowDrop = true;
                dataGrid.MouseMove += DataGridMouseMove;
                dataGrid.BeginningEdit += DatGridBeginningEdit;
                dataGrid.CellEditEnding += DataGridCellEditEnding;
                dataGrid.PreviewMouseLeftButtonDown += DataGridPreviewMouseLeftButtonDown;
                dataGrid.PreviewMouseLeftButtonUp += DataGridPreviewMouseLeftButtonUp;
            }
            else
            {
                DataGridFlagsDictionary.Remove(dataGrid);
                dataGrid.AllowDrop = false;
                dataGrid.MouseMove -= DataGridMouseMove;
                dataGrid.BeginningEdit -= DatGridBeginningEdit;
                dataGrid.CellEditEnding -= DataGridCellEditEnding;
                dataGrid.PreviewMouseLeftButtonDown -= DataGridPreviewMouseLeftButtonDown;
                dataGrid.PreviewMouseLeftButtonUp -= DataGridPreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// A release with the drag still armed means no button-held move happened after the press,
        /// so it is treated as a click: the cell under the pointer is selected and editing begins,
        /// but only if its row is selected.
        /// </summary>
        private static void DataGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var position = e.GetPosition(dataGrid);

            var element = dataGrid.InputHitTest(position) as UIElement;
            if (element == null)
            {
                return;
            }

            var cell = FindVisualParent<DataGridCell>(element);
            if (cell == null)
            {
                return;
            }

            var row = FindVisualParent<DataGridRow>(element);
            if (row == null)
            {
                return;
            }

            if (DataGridFlagsDictionary[dataGrid].IsDragReady && row.IsSelected)
            {
                cell.IsSelected = true;
                dataGrid.BeginEdit();
            }
        }

        private static void DataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var position = e.GetPosition(dataGrid);

            var element = dataGrid.InputHitTest(position) as UIElement;
            if (element == null)
            {
                return;
            }

            var row = FindVisualParent<DataGridRow>(element);
            if (row == null)
            {
                return;
            }

            // A release does not clear the flag, so a press while armed follows a click that did
            // not drag; it only disarms and leaves the press to the grid.
            var flags = DataGridFlagsDictionary[dataGrid];
            if (flags.IsDragReady)
            {
                flags.IsDragReady = false;
                return;
            }

            // Arms only when the press lands on an already selected row, the selection is not
            // empty and no cell is being edited.
            flags.IsDragReady = !flags.IsDragReady && dataGrid.SelectedItems.Count > 0 && row.IsSelected && !flags.IsEditing;

            // With several rows selected the press is marked handled, so the grid does not
            // collapse the selection to the clicked row before a drag; with one row the grid still
            // processes the click.
            e.Handled = flags.IsDragReady && (dataGrid.SelectedItems.Count != 1);
        }

        private static void DataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            DataGridFlagsDictionary[dataGrid].IsEditing = false;
        }

        private static void DatGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            DataGridFlagsDictionary[dataGrid].IsEditing = true;
        }

        private static void DataGridMouseMove(object sender, MouseEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var flags = DataGridFlagsDictionary[dataGrid];
            if (!flags.IsDragReady)
            {
                return;
            }
            
            // Disarmed before raising GetData so one press starts at most one drag, even if no
            // data is supplied.
            flags.IsDragReady = false;

            var getDataEventArgs = new GetDataEventArgs
                                      {
                                          RoutedEvent = GetDataEvent
                                      };
            dataGrid.RaiseEvent(getDataEventArgs);
            if (getDataEventArgs.Data == null)
            {
                return;
            }

            // The grid and data object travel to DoDragDrop in an anonymous object that it reads
            // back through dynamic.
            GuiDispatcher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                           new ParameterizedThreadStart(DoDragDrop), new { DataGrid = dataGrid, DataObject = getDataEventArgs.Data });
        }

        private static void DoDragDrop(object parameter)
        {
            dynamic dragData = parameter;

            // DragDrop.DoDragDrop blocks until the drop completes or is cancelled, and only the
            // Copy effect is offered.
            DragDrop.DoDragDrop(dragData.DataGrid, dragData.DataObject, DragDropEffects.Copy);
        }

        /// <summary>
        /// Checks the element itself first, then walks up the visual tree; the walk returns null at
        /// the root or at the first ancestor that is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {

            var parent = element;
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

    /// <summary>
    /// IsEditing follows the grid's BeginningEdit and CellEditEnding events; IsDragReady is set by
    /// a qualifying press and cleared by a drag start or a second press.
    /// </summary>
    internal class DataGridFlags
    {
        public bool IsEditing { get; set; }
        public bool IsDragReady { get; set; }
    }
}
