/*
 * Walks the WPF visual tree in both directions. Downward, a recursive depth-first pass collects
 * nodes whose runtime type is exactly T. Upward, a loop returns the first ancestor castable to T,
 * optionally filtered by a predicate. IsUserVisible checks whether an element's rendered bounds
 * overlap the area of its direct FrameworkElement parent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.ExtControls.Common.Helpers
{
    internal static class VisualTreeHelperExtension
    {
        private static void GetVisualChildren<T>(this DependencyObject current, ICollection<T> children) where T : DependencyObject
        {
            if (current != null)
            {
                // The type must match exactly, so subclasses of T are skipped. GetVisualParent
                // instead accepts subclasses through its as cast.
                if (current.GetType() == typeof(T))
                {
                    children.Add((T) current);
                }
                // Pre-order traversal: a node is added before its descendants, which are visited
                // in child-index order.
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    GetVisualChildren(VisualTreeHelper.GetChild(current, i), children);
                }
            }
        }

        public static Collection<T> GetVisualChildren<T>(this DependencyObject current) where T : DependencyObject
        {
            // A null start returns null rather than an empty collection.
            if (current == null) return null;
            var children=new Collection<T>();
            GetVisualChildren(current, children);
            return children;
        }

        public static T GetVisualChild<T>(this FrameworkElement parent) where T : FrameworkElement
        {
            // Returns the first exact match in depth-first order, which can be parent itself.
            return parent.GetVisualChildren<T>().FirstOrDefault();
        }

        public static T GetVisualParent<T>(this UIElement element) where T : UIElement
        {
            // The search starts with element itself, so element is returned if it already is a T.
            UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                // Reaching the root, or an ancestor that is not a UIElement, ends the walk with
                // null.
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        public static T GetVisualParent<T>(this UIElement element, System.Predicate<T> predicate) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                // Type matches that fail the predicate do not stop the search, which moves on
                // upward.
                if (correctlyTyped != null && predicate(correctlyTyped))
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        public static bool IsUserVisible(this UIElement element)
        {
            if (!element.IsVisible)
                return false;

            var container = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (container == null) throw new System.ArgumentNullException("container");

            // Maps the element's render bounds into parent coordinates. Example: a 50x20 element
            // at offset (-60, 0) in a 100x100 parent maps to (-60, 0, 50, 20), which ends at x =
            // -10 and does not intersect, so the result is false.
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));
            var rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            return rect.IntersectsWith(bounds);
        }
    }

}
