using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.TDS.UserControls
{
    /// <summary>
    /// Visual-tree helper of the sequence grid: the row under a clicked element.
    /// </summary>
    public static class DataGridSingleClickEditBehavior
    {
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                    return correctlyTyped;
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
    }
}
