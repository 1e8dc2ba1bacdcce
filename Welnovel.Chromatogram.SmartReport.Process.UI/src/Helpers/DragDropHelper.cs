/*
 * Lets the user reorder the items of an ItemsControl by drag and drop. The Add/Remove methods hook
 * mouse and drag events onto the control. A mouse press on an item stores its point in an attached
 * property. Moving past the system drag distance raises CheckAllowDrag and, unless a handler
 * vetoes it, starts a Move drag that carries the item under a private data format. On the target,
 * DragOver and Drop raise CheckAllowDrop with a computed insert position, and Drop removes the
 * item from the bound list and inserts it again there.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.Helpers
{
    /// <summary>
    /// Asks a list whether the dragged item may be dragged (CheckAllowDrag) or dropped at InsertPosition
    /// (CheckAllowDrop).
    /// </summary>
    public class DragDropListEventArgs : RoutedEventArgs
    {
        public DragDropListEventArgs(RoutedEvent routedEvent, object source, object dragItem, int insertPosition)
            : base(routedEvent, source)
        {
            DragItem = dragItem;
            InsertPosition = insertPosition;
            // CanDo starts true, so with no handler setting it false the drag or drop goes ahead.
            CanDo = true;
        }

        /// <summary>
        /// Settable so a CheckAllowDrag handler can swap what is carried: OnMouseMove puts
        /// args.DragItem, not the hit item, into the data object.
        /// </summary>
        public object DragItem { get; set; }

        public int InsertPosition { get; private set; }

        public bool CanDo { get; set; }
    }

    public delegate void DragDropListEventHandler(object sender, DragDropListEventArgs e);

    /// <summary>
    /// Reordering of the items of a list by drag and drop: a list with a CheckAllowDrag handler is a drag
    /// source, one with a CheckAllowDrop handler a drop target; the item is moved where it is dropped.
    /// </summary>
    public static class DragDropHelper
    {
        private const string DataFormat = "Welnovel.SmartReport.DragDropItem";

        /// <summary>
        /// Holds the press point only when the press landed on an item, else null, so a move that
        /// did not start on an item never begins a drag.
        /// </summary>
        private static readonly DependencyProperty StartPointProperty = DependencyProperty.RegisterAttached("StartPoint", typeof(Point?), typeof(DragDropHelper), new UIPropertyMetadata(null));

        public static readonly RoutedEvent CheckAllowDragEvent = EventManager.RegisterRoutedEvent("CheckAllowDrag", RoutingStrategy.Bubble, typeof(DragDropListEventHandler), typeof(DragDropHelper));
        public static readonly RoutedEvent CheckAllowDropEvent = EventManager.RegisterRoutedEvent("CheckAllowDrop", RoutingStrategy.Bubble, typeof(DragDropListEventHandler), typeof(DragDropHelper));

        public static void AddCheckAllowDragHandler(DependencyObject d, DragDropListEventHandler handler)
        {
            // Any object that is not an ItemsControl throws InvalidCastException here and in the
            // other three methods.
            var control = (ItemsControl)d;
            control.AddHandler(CheckAllowDragEvent, handler);
            control.PreviewMouseLeftButtonDown += OnMouseDown;
            control.PreviewMouseMove += OnMouseMove;
        }

        public static void RemoveCheckAllowDragHandler(DependencyObject d, DragDropListEventHandler handler)
        {
            var control = (ItemsControl)d;
            control.RemoveHandler(CheckAllowDragEvent, handler);
            control.PreviewMouseLeftButtonDown -= OnMouseDown;
            control.PreviewMouseMove -= OnMouseMove;
        }

        public static void AddCheckAllowDropHandler(DependencyObject d, DragDropListEventHandler handler)
        {
            var control = (ItemsControl)d;
            control.AddHandler(CheckAllowDropEvent, handler);
            control.AllowDrop = true;
            control.DragOver += OnDragOver;
            control.Drop += OnDrop;
        }

        public static void RemoveCheckAllowDropHandler(DependencyObject d, DragDropListEventHandler handler)
        {
            var control = (ItemsControl)d;
            control.RemoveHandler(CheckAllowDropEvent, handler);
            control.DragOver -= OnDragOver;
            control.Drop -= OnDrop;
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = (ItemsControl)sender;
            // ItemAt is null for presses on empty space or scroll bars, which clears any earlier
            // point.
            control.SetValue(StartPointProperty, ItemAt(control, e.OriginalSource) != null ? (Point?)e.GetPosition(control) : null);
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var control = (ItemsControl)sender;
            var start = (Point?)control.GetValue(StartPointProperty);
            if (start == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var delta = e.GetPosition(control) - start.Value;
            // The drag starts once the pointer moves the system minimum on either axis; with a 4
            // px minimum, a move of (3, 2) waits and (5, 0) starts.
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            // Cleared before the drag, so one press starts at most one drag.
            control.SetValue(StartPointProperty, null);

            // The item is taken under the pointer now, not at the press, so it can differ from the
            // pressed item.
            var item = ItemAt(control, e.OriginalSource);
            if (item == null)
                return;
            var args = new DragDropListEventArgs(CheckAllowDragEvent, control, item, control.Items.IndexOf(item));
            control.RaiseEvent(args);
            if (args.CanDo)
                DragDrop.DoDragDrop(control, new DataObject(DataFormat, args.DragItem), DragDropEffects.Move);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var item = e.Data.GetData(DataFormat);
            // Move is shown only for data of this format that the handlers accept. Marking the
            // event handled stops it from bubbling to outer drop targets.
            e.Effects = item != null && CheckDrop(control, item, InsertPosition(control, e)) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var item = e.Data.GetData(DataFormat);
            var position = InsertPosition(control, e);
            // Marked handled before the checks, so a refused drop still stops here.
            e.Handled = true;
            if (item == null || !CheckDrop(control, item, position))
                return;

            // ItemsSource is preferred because WPF does not allow Items to be changed while
            // ItemsSource is set. A source that is not an IList is left unchanged.
            var list = (control.ItemsSource ?? control.Items) as IList;
            if (list == null)
                return;
            var oldIndex = list.IndexOf(item);
            if (oldIndex >= 0)
            {
                list.RemoveAt(oldIndex);
                // Removing first shifts later items down by one. With 5 items, moving index 1 to
                // position 4 removes it, makes the position 3 and inserts there.
                if (oldIndex < position)
                    position--;
            }
            // Clamps the position after a removal; an item from another list has oldIndex -1 and
            // is only inserted.
            list.Insert(Math.Min(position, list.Count), item);
        }

        private static bool CheckDrop(ItemsControl control, object item, int position)
        {
            // Raised on each DragOver and again on Drop with the same position, so handlers should
            // answer alike both times.
            var args = new DragDropListEventArgs(CheckAllowDropEvent, control, item, position);
            control.RaiseEvent(args);
            return args.CanDo;
        }

        private static object ItemAt(ItemsControl control, object originalSource)
        {
            var element = originalSource as DependencyObject;
            var container = element == null ? null : ItemsControl.ContainerFromElement(control, element) as FrameworkElement;
            return container == null ? null : control.ItemContainerGenerator.ItemFromContainer(container);
        }

        private static int InsertPosition(ItemsControl control, DragEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            var container = element == null ? null : ItemsControl.ContainerFromElement(control, element) as FrameworkElement;
            // A drop outside every item container appends at the end.
            if (container == null)
                return control.Items.Count;
            var index = control.ItemContainerGenerator.IndexFromContainer(container);
            // The lower half of a container inserts after it: with a height of 20, Y 12 over index
            // 2 gives 3 and Y 8 gives 2.
            return e.GetPosition(container).Y > container.ActualHeight / 2 ? index + 1 : index;
        }
    }
}
