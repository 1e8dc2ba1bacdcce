/*
 * Extension that readies an element for reuse as a command item. It makes the element visible and
 * takes it out of its parent Panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    static class CommandItemHelper
    {
        public static FrameworkElement PrepareCommandItemElement(this FrameworkElement element)
        {
            element.Visibility = Visibility.Visible;
            var parent = element.Parent as System.Windows.Controls.Panel;
            if (parent == null)
                return element;
            // A WPF element can have only one logical parent, so it is detached here before being
            // placed elsewhere. A parent that is not a Panel is left attached.
            parent.Children.Remove(element);
            return element;
        }
    }
}
