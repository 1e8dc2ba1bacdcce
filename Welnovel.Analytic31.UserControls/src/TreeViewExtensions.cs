using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Welnovel.Analytic31.UserControls
{
    public static class TreeViewItemExtensions
    {
        /// <summary>
        /// This function gets the depth of the tree view item
        /// </summary>
        /// <param name="item">The tree view item.</param>
        /// <returns>Depth of item</returns>
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns on its first pass, so this acts as an if; the depth is found
            // by recursing once per TreeViewItem ancestor.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        /// <summary>
        /// Tries to find the parent of a TreeViewItem
        /// </summary>
        /// <param name="item">The TreeViewItem</param>
        /// <returns>Returns null if parent is not found</returns>
        private static TreeViewItem GetParent(TreeViewItem item)
        {
            // Get the parent
            DependencyObject parent = VisualTreeHelper.GetParent(item);

            // Loop up the visual tree untill either we are 
            // at the root or have found the parent
            while (parent != null && !(parent is TreeViewItem || parent is TreeView))
            {
                // Steps through non-item visuals such as panels and presenters; a TreeView ends
                // the search and gives null, which makes it depth 0.
                parent = VisualTreeHelper.GetParent(parent);
            }

            // Return the parent, will return null if it
            // had reached the root before finding the TreeViewItem
            TreeViewItem treeViewItem = parent as TreeViewItem;
            return treeViewItem;
        }
    }


    /// <summary>
    /// Calculates the left margin of a TreeViewItem based on it's depth levels multiplied by some length value
    /// </summary>
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TreeViewItem item = value as TreeViewItem;

            if (item == null)
                return new Thickness(0.0);

            // The margin is Length times the depth, so Length 19 at depth 2 gives a left margin of
            // 38.
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
