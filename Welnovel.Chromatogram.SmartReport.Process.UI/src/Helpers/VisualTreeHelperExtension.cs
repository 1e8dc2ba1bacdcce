using System.Windows;
using System.Windows.Media;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.Helpers
{
    /// <summary>
    /// Finds elements up and down the visual tree (TemplateEditor: the check box of a cell, the grid
    /// of a check box, the Ui that holds the editor).
    /// </summary>
    public static class VisualTreeHelperExtension
    {
        /// <summary>The first element of type T under parent, depth first; null when there is none.</summary>
        public static T GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? child.GetVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The element itself or its nearest visual ancestor of type T; null when there is none.</summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return (T)element;
        }
    }
}
