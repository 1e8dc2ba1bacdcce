using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Analytic31.UserControls.ThirdPartyClasses
{
    /// <summary>
    /// Asks a list whether the dragged item may be dragged (CheckAllowDrag) or dropped at InsertPosition
    /// (CheckAllowDrop); DropComplited tells that the item was moved.
    /// </summary>
    public class DragDropListEventArgs : RoutedEventArgs
    {
        public DragDropListEventArgs(RoutedEvent routedEvent, object source, object dragItem, int insertPosition)
            : base(routedEvent, source)
        {
            DragItem = dragItem;
            InsertPosition = insertPosition;
            CanDo = true;
        }

        public object DragItem { get; set; }

        public int InsertPosition { get; private set; }

        public bool CanDo { get; set; }
    }

    /// <summary>
    /// Drag and drop of items inside an ItemsControl bound to a list: the item under the mouse is moved
    /// to the position where it is dropped, when the handlers allow it.
    /// </summary>
    public static class DragDropHelper
    {
        private const string DataFormat = "Welnovel.Analytic31.DragDropItem";

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, IsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, IsDropTargetChanged));
        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached("DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), new UIPropertyMetadata(null));
        private static readonly DependencyProperty StartPointProperty = DependencyProperty.RegisterAttached("StartPoint", typeof(Point?), typeof(DragDropHelper), new UIPropertyMetadata(null));

        public static readonly RoutedEvent CheckAllowDragEvent = EventManager.RegisterRoutedEvent("CheckAllowDrag", RoutingStrategy.Bubble, typeof(DragDropListEventHandler), typeof(DragDropHelper));
        public static readonly RoutedEvent CheckAllowDropEvent = EventManager.RegisterRoutedEvent("CheckAllowDrop", RoutingStrategy.Bubble, typeof(DragDropListEventHandler), typeof(DragDropHelper));
        public static readonly RoutedEvent DropComplitedEvent = EventManager.RegisterRoutedEvent("DropComplited", RoutingStrategy.Bubble, typeof(DragDropListEventHandler), typeof(DragDropHelper));

        public static bool GetIsDragSource(DependencyObject obj) { return (bool)obj.GetValue(IsDragSourceProperty); }
        public static void SetIsDragSource(DependencyObject obj, bool value) { obj.SetValue(IsDragSourceProperty, value); }
        public static bool GetIsDropTarget(DependencyObject obj) { return (bool)obj.GetValue(IsDropTargetProperty); }
        public static void SetIsDropTarget(DependencyObject obj, bool value) { obj.SetValue(IsDropTargetProperty, value); }
        public static DataTemplate GetDragDropTemplate(DependencyObject obj) { return (DataTemplate)obj.GetValue(DragDropTemplateProperty); }
        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value) { obj.SetValue(DragDropTemplateProperty, value); }

        public static void AddCheckAllowDragHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).AddHandler(CheckAllowDragEvent, handler); }
        public static void RemoveCheckAllowDragHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).RemoveHandler(CheckAllowDragEvent, handler); }
        public static void AddCheckAllowDropHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).AddHandler(CheckAllowDropEvent, handler); }
        public static void RemoveCheckAllowDropHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).RemoveHandler(CheckAllowDropEvent, handler); }
        public static void AddDropComplitedHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).AddHandler(DropComplitedEvent, handler); }
        public static void RemoveDropComplitedHandler(DependencyObject d, DragDropListEventHandler handler) { ((UIElement)d).RemoveHandler(DropComplitedEvent, handler); }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ItemsControl;
            if (control == null)
                return;
            if ((bool)e.NewValue)
            {
                control.PreviewMouseLeftButtonDown += OnMouseDown;
                control.PreviewMouseMove += OnMouseMove;
            }
            else
            {
                control.PreviewMouseLeftButtonDown -= OnMouseDown;
                control.PreviewMouseMove -= OnMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ItemsControl;
            if (control == null)
                return;
            control.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                control.DragOver += OnDragOver;
                control.Drop += OnDrop;
            }
            else
            {
                control.DragOver -= OnDragOver;
                control.Drop -= OnDrop;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = (ItemsControl)sender;
            control.SetValue(StartPointProperty, ItemAt(control, e.OriginalSource) != null ? (Point?)e.GetPosition(control) : null);
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var control = (ItemsControl)sender;
            var start = (Point?)control.GetValue(StartPointProperty);
            if (start == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var delta = e.GetPosition(control) - start.Value;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            control.SetValue(StartPointProperty, null);

            var item = ItemAt(control, e.OriginalSource);
            if (item == null)
                return;
            var args = new DragDropListEventArgs(CheckAllowDragEvent, control, item, control.Items.IndexOf(item));
            control.RaiseEvent(args);
            if (!args.CanDo)
                return;
            DragDrop.DoDragDrop(control, new DataObject(DataFormat, args.DragItem), DragDropEffects.Move);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var item = e.Data.GetData(DataFormat);
            var allowed = item != null && CheckDrop(control, item, InsertPosition(control, e));
            e.Effects = allowed ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var item = e.Data.GetData(DataFormat);
            var position = InsertPosition(control, e);
            e.Handled = true;
            if (item == null || !CheckDrop(control, item, position))
                return;

            var list = (control.ItemsSource ?? control.Items) as IList;
            if (list == null)
                return;
            var oldIndex = list.IndexOf(item);
            if (oldIndex >= 0)
            {
                list.RemoveAt(oldIndex);
                if (oldIndex < position)
                    position--;
            }
            list.Insert(Math.Min(position, list.Count), item);
            control.RaiseEvent(new DragDropListEventArgs(DropComplitedEvent, control, item, position));
        }

        private static bool CheckDrop(ItemsControl control, object item, int position)
        {
            var args = new DragDropListEventArgs(CheckAllowDropEvent, control, item, position);
            control.RaiseEvent(args);
            return args.CanDo;
        }

        private static object ItemAt(ItemsControl control, object originalSource)
        {
            var container = originalSource as DependencyObject;
            var element = container == null ? null : ItemsControl.ContainerFromElement(control, container) as FrameworkElement;
            return element == null ? null : control.ItemContainerGenerator.ItemFromContainer(element);
        }

        private static int InsertPosition(ItemsControl control, DragEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            var container = element == null ? null : ItemsControl.ContainerFromElement(control, element) as FrameworkElement;
            if (container == null)
                return control.Items.Count;
            var index = control.ItemContainerGenerator.IndexFromContainer(container);
            var point = e.GetPosition(container);
            var vertical = !(control is ListBox) || ((ListBox)control).Items.Count == 0 || container.ActualHeight <= container.ActualWidth * 4;
            var after = vertical ? point.Y > container.ActualHeight / 2 : point.X > container.ActualWidth / 2;
            return after ? index + 1 : index;
        }
    }
}
