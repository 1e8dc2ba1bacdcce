/*
 * Searches the visual tree. FindVisualParent walks up from the element itself and returns the
 * first match. It returns null when the chain ends or reaches a parent that is not a UIElement.
 * FindVisualChildren lazily yields matching descendants depth-first, each parent before its
 * children. It leaves out the start object and includes subclasses of T.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Converter.Common.Extension
{
    public static class UIElementExtension
    {
        public static T FindVisualParent<T>(this UIElement element) where T : UIElement
        {
            for (var parent = element; parent != null; parent = VisualTreeHelper.GetParent(parent) as UIElement)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
            }

            return null;
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    // A match does not stop the descent: its own descendants are still searched.
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
