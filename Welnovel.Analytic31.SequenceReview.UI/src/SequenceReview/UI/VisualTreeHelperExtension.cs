/*
 * Walks the WPF visual tree up to find an ancestor of a given type and down to collect descendants
 * of a given type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    public static class VisualTreeHelperExtension
    {
        public static T GetVisualParent<T>(this UIElement element)
            where T : UIElement
        {
            // The element itself counts; the walk returns null once it reaches the root or a
            // parent that is not a UIElement.
            for(UIElement current = element; current != null; current = VisualTreeHelper.GetParent(current) as UIElement)
                if(current is T)
                    return (T) current;

            return null;
        }

        private static void GetVisualChildren<T>(this DependencyObject current, ICollection<T> children) where T : DependencyObject
        {
            if(current != null)
            {
                // Depth-first, includes the start node, and matches only the exact type, not
                // derived types.
                if(current.GetType() == typeof(T))
                    children.Add((T)current);

                for(int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                    GetVisualChildren(VisualTreeHelper.GetChild(current, i), children);
            }
        }

        public static Collection<T> GetVisualChildren<T>(this DependencyObject current) where T : DependencyObject
        {
            // A null start gives null, not an empty collection.
            if(current == null)
                return null;

            var children = new Collection<T>();
            GetVisualChildren(current, children);
            return children;
        }
    }
}
