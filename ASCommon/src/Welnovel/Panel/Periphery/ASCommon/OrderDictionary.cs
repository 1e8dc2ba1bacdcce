/*
 * Keeps one static map from an integer order key to a loaded control, shared by every
 * MethodEditList, and uses it to move focus on Tab, Down and Up. Controls register on Loaded and
 * leave on Unloaded. PreviewKeyDown finds the focused visible control and focuses the next visible
 * key in the chosen direction, wrapping around at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public static class OrderDictionary
    {
        private static Dictionary<int, Control> _dic = new Dictionary<int, Control>();

        public static Dictionary<int, Control> Dic
        {
            get { return _dic; }
        } 

        public static void ControlLoaded(object sender)
        {
            var control = sender as Control;

            if (control == null)
            {
                return;
            }

            // The key comes from the DataContext parameter's Order, else from the Tag stage's
            // Order, else from a Tag string parsed with int.Parse. A control with none of these
            // isn't registered.
            var parameter = control.DataContext as BaseParameter;
            int key;
            if (parameter == null)
            {
                var stage = control.Tag as ASStage;
                if (stage == null)
                {
                    var str = control.Tag as string;
                    if (str == null)
                    {
                        return;
                    }
                    key = int.Parse(str);
                }
                else
                {
                    key = stage.Order;
                }
            }
            else
            {
                key = parameter.Order;
            }

            // A later control with the same key replaces the earlier one.
            _dic[key] = (Control)sender;
        }

        public static void ControlUnLoaded(object sender)
        {
            var dic = _dic;
            // The entry is found by reference. If the sender isn't in the map, the default pair
            // has a null Value and nothing is removed.
            var kvp = dic.FirstOrDefault(a => a.Value == sender);
            if (kvp.Value != null && dic.ContainsKey(kvp.Key))
            {
                dic.Remove(kvp.Key);
            }
        }

        public static void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves forward, the same as Down.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up)
            {
                var isUp = e.Key == Key.Up;
                // Handled is set before the search, so the key's default behaviour is suppressed
                // even when no registered control has focus.
                e.Handled = true;

                var dic = _dic;
                var current = dic.FirstOrDefault(a => a.Value.IsVisible && a.Value.IsFocused);
                if (current.Value == null)
                {
                    return;
                }

                var key = current.Key;

                var sortedControls = isUp ? dic.OrderByDescending(a => a.Key) : dic.OrderBy(a => a.Key);

                var first = new KeyValuePair<int, Control>();
                var isFirst = true;

                foreach (var kvp in sortedControls)
                {
                    if (!kvp.Value.IsVisible)
                    {
                        continue;
                    }

                    if (isFirst)
                    {
                        first = kvp;
                        isFirst = false;
                    }

                    // Example with visible keys 2, 5 and 9: Down from 5 goes to 9. Down from 9
                    // finds no larger key and wraps to the first, 2. Up from 2 walks 9, 5 and 2,
                    // finds nothing smaller and wraps to 9.
                    var delta = kvp.Key - key;
                    if ((delta > 0 && !isUp) || (isUp && delta < 0))
                    {
                        kvp.Value.Focus();
                        return;
                    }
                }

                if (!isFirst)
                {
                    first.Value.Focus();
                }
            }
        }
    }
}
