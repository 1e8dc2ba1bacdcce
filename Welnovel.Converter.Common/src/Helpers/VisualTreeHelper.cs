/*
 * Collects visual descendants of exactly type T in depth-first order, starting with the object
 * itself; subclasses of T are not matched. GetVisualChild picks the first one whose
 * TemplatedParent is the given element, meaning a part of that element's own template, or returns
 * null.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Converter.Common.Helpers
{
    internal static class VisualTreeHelper
    {
        private static void GetVisualChildren<T>(this DependencyObject current, Collection<T> children) where T : DependencyObject
        {
            if (current != null)
            {
                if (current.GetType() == typeof(T))
                    children.Add((T)current);

                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(current); i++)
                    GetVisualChildren(System.Windows.Media.VisualTreeHelper.GetChild(current, i), children);
            }
        }

        public static Collection<T> GetVisualChildren<T>(this DependencyObject current) where T : DependencyObject
        {
            // Null input gives null, not an empty collection, so GetVisualChild needs a non-null
            // templatedParent.
            if (current == null)
                return null;
            var children = new Collection<T>();
            current.GetVisualChildren(children);
            return children;
        }

        public static T GetVisualChild<T, P>(P templatedParent)
            where T : FrameworkElement
            where P : FrameworkElement
        {
            return templatedParent.GetVisualChildren<T>().FirstOrDefault(child => child.TemplatedParent == templatedParent);
        }
    }
}
