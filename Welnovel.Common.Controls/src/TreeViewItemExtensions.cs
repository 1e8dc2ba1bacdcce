/*
 * Counts how many TreeViewItem ancestors an item has in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Controls.Common
{
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns at once, so the loop acts as an if. Each level recurses on the
            // parent, e.g. a child of a top-level item gives 1.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        /// <summary>
        /// Skips the visual containers between items and stops at a TreeViewItem or at the
        /// TreeView, which gives null. The item must sit inside a TreeView's visual tree.
        /// </summary>
        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);

            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as TreeViewItem;
        }
    }
}
