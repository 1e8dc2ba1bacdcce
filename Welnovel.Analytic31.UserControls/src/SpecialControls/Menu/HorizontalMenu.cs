/*
 * A horizontal list box whose items can be reordered by drag and drop, with the first items
 * pinned. MenuAttr.GetFixedElements gives how many leading items can neither be dragged nor have
 * anything dropped in front of them.
 */
using System.Windows;
using System.Windows.Markup;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu {
    [ContentProperty("Items")]
    public class HorizontalMenu : CustomListBox {
        public HorizontalMenu() {
            ViewStyle = ViewStyle.Horizontal;
            HorizontalStyle = Application.Current.TryFindResource("ListBoxWithAutoScrollHorizontalStyle") as Style;
            DragDropHelper.SetIsDragSource(this, true);
            DragDropHelper.SetIsDropTarget(this, true);
            DragDropHelper.AddCheckAllowDragHandler(this, CheckAllowDrag);
            DragDropHelper.AddCheckAllowDropHandler(this, CheckAllowDrop);
            var template = Application.Current.TryFindResource("DragTemplate") as DataTemplate;
            DragDropHelper.SetDragDropTemplate(this, template);
        }

        void CheckAllowDrop(object sender, DragDropListEventArgs e) {
            // Only items already in this list may be dropped. With 2 fixed items, insert position
            // 1 is refused and position 2 is allowed.
            e.CanDo = (Items.Contains(e.DragItem)) && !(e.InsertPosition < MenuAttr.GetFixedElements(this));
            e.Handled = true;
        }

        void CheckAllowDrag(object sender, DragDropListEventArgs e) {
            // With 2 fixed items, indexes 0 and 1 cannot be dragged. An item not in the list has
            // index -1 and is refused as well.
            e.CanDo = Items.IndexOf(e.DragItem) >= MenuAttr.GetFixedElements(this);
            e.Handled = true;
        }
    }
}
