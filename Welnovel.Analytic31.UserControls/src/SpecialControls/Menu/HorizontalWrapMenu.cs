/*
 * A CustomListBox fixed to the wrap layout whose items can be reordered by drag and drop within
 * the list, while the first FixedElements items stay in place and nothing can be dropped before
 * them.
 */
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
    {
        [ContentProperty("Items")]
        public class HorizontalWrapMenu : CustomListBox
        {
            public HorizontalWrapMenu()
            {
                ViewStyle = ViewStyle.Wrap;
                WrapStyle = Application.Current.TryFindResource("ListBoxWrapHorizontalStyle") as Style;
                ThirdPartyClasses.DragDropHelper.SetIsDragSource(this, true);
                ThirdPartyClasses.DragDropHelper.SetIsDropTarget(this, true);
                ThirdPartyClasses.DragDropHelper.AddCheckAllowDragHandler(this, CheckAllowDrag);
                ThirdPartyClasses.DragDropHelper.AddCheckAllowDropHandler(this, CheckAllowDrop);
                var template = Application.Current.TryFindResource("DragTemplate") as DataTemplate;
                ThirdPartyClasses.DragDropHelper.SetDragDropTemplate(this, template);
            }

            /// <summary>
            /// Accepts only items already in this list, and only at an insert position at or after
            /// the fixed count; with two fixed elements, position 1 is refused and position 2 is
            /// allowed.
            /// </summary>
            void CheckAllowDrop(object sender, DragDropListEventArgs e)
            {
                e.CanDo = Items.Contains(e.DragItem) &&
                    !(e.InsertPosition < MenuAttr.GetFixedElements(this));
                e.Handled = true;
            }

            /// <summary>
            /// Items at an index below the fixed count cannot be dragged; an item not in Items has
            /// index -1 and is refused as well.
            /// </summary>
            void CheckAllowDrag(object sender, DragDropListEventArgs e)
            {
                e.CanDo = Items.IndexOf(e.DragItem) >= MenuAttr.GetFixedElements(this);
                e.Handled = true;
            }
        }
    }
