/*
 * A vertical list menu whose items can be reordered by drag and drop within the menu, except the
 * leading items counted by the menu's MenuAttr FixedElements value, which stay in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
    /// <summary>
    /// Вертикальное меню
    /// </summary>
    public class VerticalMenu : CustomListBox
    {
        public VerticalMenu()
        {
            ViewStyle = ViewStyle.Vertical;
            VerticalStyle = Application.Current.TryFindResource("ListBoxWithAutoScrollVerticalStyle") as Style;

            DragDropHelper.SetIsDragSource(this, true);
            DragDropHelper.SetIsDropTarget(this, true);
            DragDropHelper.AddCheckAllowDragHandler(this, CheckAllowDrag);
            DragDropHelper.AddCheckAllowDropHandler(this, CheckAllowDrop);
            var template  = Application.Current.TryFindResource("DragTemplate") as DataTemplate;
            DragDropHelper.SetDragDropTemplate(this, template);

            // Follows IsShortView of the current DataContext.
            BindingOperations.SetBinding(this, IsShortViewProperty, new Binding("IsShortView"));
        }


        private void CheckAllowDrop(object sender, DragDropListEventArgs e)
        {
            // Only this menu's own items may be dropped, at or after the fixed block: with
            // FixedElements 2, inserting at position 1 is refused and at 2 allowed.
            e.CanDo = Items.Contains(e.DragItem) && e.InsertPosition >= MenuAttr.GetFixedElements(this);
            e.Handled = true;
        }

        private void CheckAllowDrag(object sender, DragDropListEventArgs e)
        {
            // Items in the fixed block cannot be dragged.
            e.CanDo = Items.IndexOf(e.DragItem) >= MenuAttr.GetFixedElements(this);
            e.Handled = true;
        }
    }
}
