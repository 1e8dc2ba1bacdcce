using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
    /// <summary>
    /// Cell click helpers of the sequence grid: the handler a cell click is offered to (the
    /// sequence's Alt+click jump to the vial's mode; Sequence.xaml also routes the editor's clicks
    /// to it) and the row under a clicked element.
    /// </summary>
    public static class DataGridSingleClickEditBehavior
    {
        public static MouseButtonEventHandler CellPreviewMouseDown { get; set; }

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
