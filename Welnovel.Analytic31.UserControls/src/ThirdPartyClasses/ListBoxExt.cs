using System.Windows;

namespace Welnovel.Analytic31.UserControls.ThirdPartyClasses
{
    /// <summary>
    /// The names under which list boxes (InfoPanelSetup) turn on DragDropHelper's reordering by drag:
    /// IsDragEnabled makes the list both drag source and drop target, DragDropStart and DragDropEnd
    /// are DragDropHelper's CheckAllowDrag and CheckAllowDrop events.
    /// </summary>
    public static class ListBoxExt
    {
        /// <summary>
        /// The default is false, so a list has no drag behaviour until this is set.
        /// </summary>
        public static readonly DependencyProperty IsDragEnabledProperty = DependencyProperty.RegisterAttached("IsDragEnabled", typeof(bool), typeof(ListBoxExt), new UIPropertyMetadata(false, IsDragEnabledChanged));
        /// <summary>
        /// These fields are DragDropHelper's own events under other names, so handlers added
        /// through either name land on the same event.
        /// </summary>
        public static readonly RoutedEvent DragDropStartEvent = DragDropHelper.CheckAllowDragEvent;
        public static readonly RoutedEvent DragDropEndEvent = DragDropHelper.CheckAllowDropEvent;

        public static bool GetIsDragEnabled(DependencyObject obj) { return (bool)obj.GetValue(IsDragEnabledProperty); }
        public static void SetIsDragEnabled(DependencyObject obj, bool value) { obj.SetValue(IsDragEnabledProperty, value); }

        public static void AddDragDropStartHandler(DependencyObject d, DragDropListEventHandler handler) { DragDropHelper.AddCheckAllowDragHandler(d, handler); }
        public static void RemoveDragDropStartHandler(DependencyObject d, DragDropListEventHandler handler) { DragDropHelper.RemoveCheckAllowDragHandler(d, handler); }
        public static void AddDragDropEndHandler(DependencyObject d, DragDropListEventHandler handler) { DragDropHelper.AddCheckAllowDropHandler(d, handler); }
        public static void RemoveDragDropEndHandler(DependencyObject d, DragDropListEventHandler handler) { DragDropHelper.RemoveCheckAllowDropHandler(d, handler); }

        /// <summary>
        /// One flag sets both roles together. Through this property a list cannot be only a drag
        /// source or only a drop target.
        /// </summary>
        private static void IsDragEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DragDropHelper.SetIsDragSource(d, (bool)e.NewValue);
            DragDropHelper.SetIsDropTarget(d, (bool)e.NewValue);
        }
    }
}
