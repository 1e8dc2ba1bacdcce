/*
 * Attaches an ExpanderBehavior mode to an Expander, such as a group header in a DataGrid. Setting
 * the mode rewires the Expander's Expanded and Collapsed handlers. OnlyOneExpanded collapses every
 * other Expander found under the same DataGrid whenever this one opens. AllExpanded opens the
 * Expander and reopens it whenever it collapses. None leaves no handler attached.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Behaviors
{
    public static class GroupExpanderBehavior
    {
        #region ExpanderBehavior attached property

        public static readonly DependencyProperty ExpanderBehaviorProperty =
            DependencyProperty.RegisterAttached("ExpanderBehavior", typeof(ExpanderBehavior), typeof(GroupExpanderBehavior), new FrameworkPropertyMetadata(ExpanderBehavior.None, ExpanderBehaviorChangedCallback));

        private static void ExpanderExpanded(object sender, RoutedEventArgs e)
        {
            var curExpander = sender as Expander;
            if (curExpander == null)
                return;
            // Without an enclosing DataGrid there is no set of sibling expanders to collapse, so
            // nothing happens.
            var parentGrid = curExpander.GetVisualParent<DataGrid>();
            if (parentGrid == null)
                return;

            var otherExpanders = parentGrid
                .GetVisualChildren<Expander>()
                .Where(exp => exp != curExpander);

            foreach (var otherExpander in otherExpanders)
            {
                // An expander set to AllExpanded reopens itself from its own Collapsed handler, so
                // it stays open even here.
                otherExpander.IsExpanded = false;
            }
        }

        public static void SetExpanderBehavior(UIElement element, ExpanderBehavior value)
        {
            element.SetValue(ExpanderBehaviorProperty, value);
        }

        public static ExpanderBehavior GetExpanderBehavior(UIElement element)
        {
            return (ExpanderBehavior)element.GetValue(ExpanderBehaviorProperty);
        }

        private static void ExpanderBehaviorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var curExpander = d as Expander;
            if (curExpander == null)
                return;

            var newArg = (ExpanderBehavior)e.NewValue;

            // Both handlers are removed before the switch, so changing modes leaves only the new
            // mode's handler and setting the same mode twice does not subscribe twice; removing a
            // handler that is not attached does nothing.
            curExpander.Expanded -= ExpanderExpanded;
            curExpander.Collapsed -= ExpanderCollapsed;

            switch (newArg)
            {
                case ExpanderBehavior.None:
                    break;

                case ExpanderBehavior.OnlyOneExpanded:
                    curExpander.Expanded += ExpanderExpanded;
                    break;
                case ExpanderBehavior.AllExpanded:
                    curExpander.IsExpanded = true;
                    curExpander.Collapsed += ExpanderCollapsed;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        private static void ExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            var curExpander = sender as Expander;
            if (curExpander == null)
                return;

            curExpander.IsExpanded = true;
        }
        #endregion ExpanderBehavior attached property
    }
}
