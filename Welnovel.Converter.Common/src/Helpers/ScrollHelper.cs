/*
 * Gives a DataGrid fixed-step wheel scrolling through attached properties. Setting IsSmooth hooks
 * or unhooks a PreviewMouseWheel handler. The handler finds the grid's ScrollViewer and caches it
 * in the ScrollViewer attached property. It then moves the vertical offset by one unit per wheel
 * event and marks the event handled, so the default scroll does not also run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Converter.Common.Helpers
{
    /// <summary>
    /// Тут всё просто, если нужнго сделать плавную прокрутку для <see cref="DataGrid"/> то используем эти методы.
    /// </summary>
    public static class ScrollHelper
    {
        public static readonly DependencyProperty IsSmoothProperty = DependencyProperty.RegisterAttached("IsSmooth", typeof(bool), typeof(ScrollHelper), new PropertyMetadata(false, IsSmoothChanged));
        /// <summary>
        /// This can be set beforehand to choose the ScrollViewer; otherwise the first one found
        /// inside the grid is stored here on first use.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.RegisterAttached("ScrollViewer", typeof(ScrollViewer), typeof(ScrollHelper), new PropertyMetadata(null));

        public static void SetScrollViewer(DataGrid element, ScrollViewer value)
        {
            element.SetValue(ScrollViewerProperty, value);
        }

        public static ScrollViewer GetScrollViewer(DataGrid element)
        {
            return (ScrollViewer)element.GetValue(ScrollViewerProperty);
        }

        private static void IsSmoothChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null)
                return;

            // The handler is always removed first, so setting true twice attaches it once, and
            // false leaves it detached.
            dataGrid.PreviewMouseWheel -= dataGrid_PreviewMouseWheel;

            if (!(e.NewValue is bool))
                return;

            if (!((bool)e.NewValue))
                return;

            dataGrid.PreviewMouseWheel += dataGrid_PreviewMouseWheel;
        }

        private static void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
                return;

            var scrollViewer = grid.GetValue(ScrollViewerProperty) as ScrollViewer;
            if (scrollViewer == null)
            {
                // The search matches the exact ScrollViewer type only; if none is found, the wheel
                // event is left to default handling.
                scrollViewer = grid.GetVisualChildren<ScrollViewer>().FirstOrDefault();
                if (scrollViewer == null)
                    return;
                grid.SetValue(ScrollViewerProperty, scrollViewer);
            }

            if (e.Delta == 0)
                return;

            // Only the sign is kept: a delta of 120 or 360 becomes 1 and -120 becomes -1, so wheel
            // up (positive) lowers the offset by one.
            var delta = e.Delta / Math.Abs(e.Delta);

            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - delta);
            e.Handled = true;
        }

        public static void SetIsSmooth(DataGrid element, bool value)
        {
            element.SetValue(IsSmoothProperty, value);
        }

        public static bool GetIsSmooth(DataGrid element)
        {
            return ((bool)element.GetValue(IsSmoothProperty));
        }
    }
}
