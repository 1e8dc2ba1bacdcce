/*
 * Walks the WPF visual tree with VisualTreeHelper: upward from an element to the nearest ancestor
 * of a type, and downward to find one or all descendants of a type. FindDataGridColumn uses the
 * upward search to tell which DataGrid column a cell or column header element belongs to.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Welnovel.A4MSD.UI.Classes
{
    public static class VisualHelper
    {
        public static DataGridColumn FindDataGridColumn(UIElement element)
        {
            if (element == null)
                return null;

            // A cell is checked before a header, so an element inside a cell gets that cell's
            // column.
            var cell = FindVisualParent<DataGridCell>(element);
            if (cell != null)
                return cell.Column;

            var columnHeader = FindVisualParent<DataGridColumnHeader>(element);
            if (columnHeader != null)
                return columnHeader.Column;

            return null;
        }

        /// <summary>
        /// The element itself counts, and subclasses of T match. The walk stops with null at the
        /// first parent that is not a UIElement.
        /// </summary>
        public static T FindVisualParent<T>(this UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Matches only the exact type T, not a subclass: searching for ListBox skips a ListView.
        /// </summary>
        public static T FindVisualParentStrong<T>(this UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                var type = parent.GetType();
                if (type == typeof(T))
                {
                    var correctlyTyped = parent as T;
                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Depth-first and lazy: a matching child is yielded before its own descendants, and
        /// matches nested inside matches are returned too; a null start yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject ithChild = VisualTreeHelper.GetChild(depObj, i);
                    if (ithChild == null)
                    {
                        continue;
                    }

                    if (ithChild is T)
                    {
                        yield return (T) ithChild;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(ithChild))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first T found depth-first: a matching child is returned at once, otherwise
        /// that child's whole subtree is searched before the next sibling.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T) child;
                }
                else
                {
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }
    }
}
