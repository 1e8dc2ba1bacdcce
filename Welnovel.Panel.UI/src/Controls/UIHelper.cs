/*
 * Walks up from an element until it finds an ancestor of type T, taking the visual parent or else
 * the logical parent at each step. A parent that is not a FrameworkElement ends the search with
 * null.
 */
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{
    public static class UIHelper
    {
        public static T FindVisualParent<T>(FrameworkElement child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child) ?? child.Parent;
            var parent = parentObject as FrameworkElement;

            if (parent == null)
                return null;

            var result = parent as T;
            if (result != null)
                return result;

            return FindVisualParent<T>(parent);
        }
    }

}
