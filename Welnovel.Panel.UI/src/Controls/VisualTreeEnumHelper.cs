/*
 * Collects every visual descendant of a root, excluding the root itself, in depth-first pre-order.
 * GetAllControls puts a new list in the static field, EnumVisualTree fills it recursively, and
 * GetAllControls returns that list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{
    public class VisualTreeEnumHelper
    {
        private static List<Visual> _lst;

        public static List<Visual> GetAllControls(Visual vElementRoot)
        {
            _lst = new List<Visual>();

            EnumVisualTree(vElementRoot);

            return _lst;
        }

        private static void EnumVisualTree(Visual vElementRoot)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(vElementRoot); i++)
            {
                var vChild = (Visual)VisualTreeHelper.GetChild(vElementRoot, i);
                _lst.Add(vChild);

                EnumVisualTree(vChild);
            }
        }
    }
}
