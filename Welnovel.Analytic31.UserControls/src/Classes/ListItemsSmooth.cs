/*
 * Attached behaviour that replaces wheel scrolling with a fixed step. With IsSmooth true, each
 * PreviewMouseWheel event moves the vertical offset by SmoothValue in the wheel's direction and
 * marks the event handled. The element can be a ScrollViewer itself or a Selector. For a Selector,
 * the first ScrollViewer among its visual children is looked up once and cached in the
 * ScrollViewer attached property.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.A4MSD.UI.Classes;


namespace Welnovel.Analytic31.UserControls.Classes
{
    public static class ListItemsSmooth
    {
        public static readonly DependencyProperty IsSmoothProperty =
            DependencyProperty.RegisterAttached(
                "IsSmooth", typeof(bool), typeof(ListItemsSmooth),
                new PropertyMetadata(false, IsSmoothChanged));

        public static readonly DependencyProperty SmoothValueProperty =
            DependencyProperty.RegisterAttached(
                "SmoothValue", typeof(double), typeof(ListItemsSmooth),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.RegisterAttached(
                "ScrollViewer", typeof(ScrollViewer), typeof(ListItemsSmooth),
                new PropertyMetadata(null));

        #region SmoothValue

        public static void SetSmoothValue(UIElement element, Double value)
        {
            element.SetValue(SmoothValueProperty, value);
        }
        public static Double GetSmoothValue(UIElement element)
        {
            return (double)element.GetValue(SmoothValueProperty);
        }
        #endregion

        #region ScrollViewer

        public static void SetScrollViewer(UIElement element, ScrollViewer value)
        {
            element.SetValue(ScrollViewerProperty, value);
        }
        public static ScrollViewer GetScrollViewer(UIElement element)
        {
            return (ScrollViewer)element.GetValue(ScrollViewerProperty);
        }
        #endregion

        private static void IsSmoothChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var el = d as UIElement;
            if (el == null)
                return;

            // The handler is always removed first and added back only for a true value, so
            // toggling never stacks handlers.
            el.PreviewMouseWheel -= PreviewMouseWheel;

            if (!(e.NewValue is bool))
                return;

            if (!((bool)e.NewValue))
                return;

            el.PreviewMouseWheel += PreviewMouseWheel;
        }
        private static void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // SmoothValue defaults to 0 and is raised to at least 1, so the step is never below
            // one unit.
            double smoothValue = Math.Max(GetSmoothValue((UIElement)sender), 1);

            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                SmoothScrollViewer(scrollViewer, smoothValue, e);
                return;
            }

            var selector = sender as Selector;

            if (selector == null)
                return;
            var sv = selector.GetValue(ScrollViewerProperty) as ScrollViewer;

            // The search runs only until a ScrollViewer is cached. When none exists, the event is
            // left to default handling.
            if (sv == null)
            {
                sv = selector.FindVisualChildren<ScrollViewer>().FirstOrDefault();
                if (sv == null)
                    return;
                selector.SetValue(ScrollViewerProperty, sv);
            }
            SmoothScrollViewer(sv, smoothValue, e);
        }

        private static void SmoothScrollViewer(ScrollViewer scrollViewer, double smoothValue, MouseWheelEventArgs e)
        {
            if (e.Delta == 0)
                return;
            // Only the sign of Delta is used. With SmoothValue 20, a Delta of 120 or 240 both give
            // 20 and lower the offset by 20; a negative Delta raises it by 20.
            double dd = smoothValue * e.Delta / Math.Abs(e.Delta);
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - dd);
            // Marking the event handled stops the default wheel scroll from adding to this step.
            e.Handled = true;
        }

        /// <summary>
        /// Typed for Selector, though the change callback also accepts a ScrollViewer or any other
        /// UIElement that gets the property.
        /// </summary>
        public static void SetIsSmooth(Selector element, bool value)
        {
            element.SetValue(IsSmoothProperty, value);
        }
        public static bool GetIsSmooth(Selector element)
        {
            return (bool)element.GetValue(IsSmoothProperty);
        }

    }
}
