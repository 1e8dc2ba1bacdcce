/*
 * Builds the checkable context-menu entries for a menu list and resolves display names and
 * shortcut text for its elements. CreateMenuItems turns each element with an id into an entry that
 * is checked while the element is visible. Grouped entries are collected per backslash-separated
 * path and nested under submenus from GetMenuItem. FillMenuItem then orders submenus before plain
 * entries, with one separator between them. GetName and GetGesture take their text from the
 * element's attached menu name or from its command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Common = Welnovel.Analytic31.CommonClasses.Common;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
    public static class MenuHelper
    {
        /// <summary>
        /// Returned by GetName when no name, command text or tooltip string is found.
        /// </summary>
        public const string Unknown = "Unknown element";
        private const string Command = "Command";
        private const string Gesture = "Gesture";
        private const string Name = "Name";
        private const string ToolTip = "ToolTip";
        private const string Text = "Text";

        /// <summary>
        /// Starts from the shared context menu of UserControlClasses and fills it with the entries,
        /// submenus first.
        /// </summary>
        public static ContextMenu CreateContextMenu(ItemCollection collection, Action<MenuItem, string> action)
        {
            var result = UserControlClasses.CreateContextMenu();
            FillMenuItem(result.Items, CreateMenuItems(collection, action));
            return result;
        }

        /// <summary>
        /// Elements that are not UIElements or are marked permanent are skipped. Each remaining
        /// element with an id becomes a checkable entry that is checked while the element is
        /// visible; clicking it calls action with the entry and that id.
        /// </summary>
        public static List<MenuItem> CreateMenuItems(ItemCollection collection, Action<MenuItem, string> action)
        {
            var resultItems = new List<MenuItem>();
            var groupItems = new Dictionary<string, List<MenuItem>>();
            foreach (var item in collection)
            {
                var uiElement = item as UIElement;
                if (uiElement == null)
                {
                    continue;
                }
                if (MenuAttr.GetIsPermanent(uiElement))
                {
                    continue;
                }
                var id = MenuAttr.GetId(uiElement);
                var group = MenuAttr.GetGroup(uiElement);
                var currResults = resultItems;

                // An element with a group goes into that group's list instead of the top level;
                // the list is created when the group is first seen.
                if (!string.IsNullOrEmpty(group) && !groupItems.TryGetValue(group, out currResults))
                {
                    currResults = new List<MenuItem>();
                    groupItems[group] = currResults;
                }
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                var name = GetName(uiElement);
                var mItem = CreateMenuItem(name, true, UserControlClasses.GetBrush(uiElement));
                mItem.InputGestureText = GetGesture(uiElement);
                mItem.IsChecked = uiElement.Visibility == Visibility.Visible;
                mItem.Click += (sender, args) => action(mItem, id);
                currResults.Add(mItem);
            }
            // Groups are processed in key order; a path such as A\B, with empty segments dropped,
            // puts the group's entries under submenu B inside submenu A.
            foreach (var keyValue in groupItems.OrderBy(a => a.Key))
            {
                var groups = keyValue.Key.Split('\\').Where(a => !string.IsNullOrEmpty(a)).ToArray();
                var menuGoup = GetMenuItem(resultItems, groups, 0);
                FillMenuItem(menuGoup.Items, keyValue.Value.OrderBy(MenuAttr.GetName));
            }
            return resultItems;
        }

        /// <summary>
        /// Walks or builds the submenu chain for groups from level onward and returns the last one.
        /// For [A, B] it finds or creates A in menuItems, then B in A's items, and returns B. When
        /// several items share a name, the last match is used.
        /// </summary>
        private static MenuItem GetMenuItem(IList menuItems, string[] groups, int level)
        {
            string curr = groups[level];
            MenuItem mItem = null;
            foreach (var item in menuItems)
            {
                var menuItem = item as MenuItem;
                if (menuItem == null)
                {
                    continue;
                }
                if (MenuAttr.GetName(menuItem) == curr)
                {
                    mItem = menuItem;
                }
            }
            if (mItem == null)
            {
                mItem = CreateMenuItem(curr, false);
                menuItems.Add(mItem);
            }
            if (level >= groups.Length - 1)
            {
                return mItem;
            }
            return GetMenuItem(mItem.Items, groups, ++level);
        }

        /// <summary>
        /// Stores the name as the MenuAttr name so GetMenuItem and the name sorts can find it
        /// again.
        /// </summary>
        public static MenuItem CreateMenuItem(string name, bool isCheckable, Brush brush = null)
        {
            var header = UserControlClasses.GetHeaderMenuItem(name, brush);
            var mItem = new MenuItem {Header = header, IsCheckable = isCheckable};
            MenuAttr.SetName(mItem, name);
            return mItem;
        }

        /// <summary>
        /// Sorts entries with children before leaves, each by name, and adds one separator before
        /// the first leaf that follows a submenu. For [Sub1, Sub2, Leaf] the result is Sub1, Sub2,
        /// separator, Leaf; with no submenus, no separator is added.
        /// </summary>
        private static void FillMenuItem(ItemCollection collection, IEnumerable<MenuItem> items)
        {
            bool separatorInstalled = false;
            foreach (MenuItem menuItem in items.OrderBy(a => a.Items.Count == 0).ThenBy(MenuAttr.GetName))
            {
                separatorInstalled |= menuItem.Items.Count > 0;
                if (separatorInstalled && menuItem.Items.Count == 0)
                {
                    separatorInstalled = false;
                    collection.Add(new Separator());
                }
                collection.Add(menuItem);
            }
        }

        /// <summary>
        /// Tries in order: the MenuAttr name; then the command read from the element's Command
        /// member, using its Name or Text; then the element's ToolTip string; finally Unknown.
        /// </summary>
        public static string GetName(this UIElement uiElement, IAnalytic31View view = null)
        {
            var result = MenuAttr.GetName(uiElement);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            var command = Common.GetValue(uiElement, Command);
            if (command == null)
            {
                var button = uiElement as Button;
                // For a button whose command binding has no explicit Source, the command is looked
                // up on view by the binding's path and also assigned to the button, so a later
                // call finds it directly.
                if (button != null && view != null)
                {
                    var binding = BindingOperations.GetBinding(button, ButtonBase.CommandProperty);
                    if (binding != null && binding.Source == null)
                    {
                        command = Common.GetValue(view, binding.Path.Path);
                    }
                    if (command != null)
                    {
                        button.Command = command as IAnalytic31Command;
                    }
                }
                if (command == null)
                {
                    return (Common.GetValue(uiElement, ToolTip) as string) ?? Unknown;
                }
            }
            return (Common.GetValue(command, Name) as string) ??
                   (Common.GetValue(command, Text) as string)
                ?? (Common.GetValue(uiElement, ToolTip) as string) ?? Unknown;
        }

        /// <summary>
        /// Returns the command's KeyGesture display text for the current UI culture, or null when
        /// there is no command or no KeyGesture.
        /// </summary>
        public static string GetGesture(UIElement uiElement)
        {
            var command = Common.GetValue(uiElement, Command);
            if (command == null)
            {
                return null;
            }
            var gesture = Common.GetValue(command, Gesture) as System.Windows.Input.KeyGesture;
            if (gesture == null)
            {
                return null;
            }
            return gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture);
        }
    }
}
