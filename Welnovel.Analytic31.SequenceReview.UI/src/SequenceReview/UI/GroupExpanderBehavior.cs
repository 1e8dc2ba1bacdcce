/*
 * An attached property that controls how Expanders inside a DataGrid open. Setting it rewires the
 * expander's event handlers. With OnlyOneExpanded, opening one expander closes every other
 * Expander under the nearest DataGrid ancestor. The change callback acts only on Expander
 * elements; on any other element the value is stored but does nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    public static class GroupExpanderBehavior
    {
        private static void ExpanderExpanded(object sender, RoutedEventArgs e)
        {
            Expander expander = sender as Expander;
            if(expander == null)
                return;
            // GetVisualParent checks the expander itself first and then walks up; an expander
            // outside any DataGrid leaves the others alone.
            DataGrid dataGrid = expander.GetVisualParent<DataGrid>();
            if(dataGrid == null)
                return;
            // The search matches the exact Expander type, so subclasses of Expander are not
            // collapsed.
            var childExpanders = dataGrid.GetVisualChildren<Expander>().Where(exp => exp != expander);
            foreach(var childExpander in childExpanders)
                childExpander.IsExpanded = false;
        }

        public static readonly DependencyProperty ExpanderBehaviorProperty = DependencyProperty.RegisterAttached(
            "ExpanderBehavior",
            typeof(ExpanderBehavior),
            typeof(GroupExpanderBehavior),
            new FrameworkPropertyMetadata(ExpanderBehavior.None, ExpanderBehaviorChangedCallback));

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
            Expander expander = d as Expander;
            if(expander == null)
                return;
            ExpanderBehavior behavior = (ExpanderBehavior)e.NewValue;
            // Handlers are removed before the switch, so setting the value again never subscribes
            // twice and None leaves no handler attached.
            expander.Expanded -= ExpanderExpanded;
            expander.Collapsed -= ExpanderCollapsed;
            switch(behavior)
            {
                case ExpanderBehavior.None:
                    return;
                case ExpanderBehavior.OnlyOneExpanded:
                    expander.Expanded += ExpanderExpanded;
                    break;
                case ExpanderBehavior.AllExpanded:
                    // AllExpanded opens the expander once and hooks no handler, so it can be
                    // collapsed afterwards.
                    expander.IsExpanded = true;
                    break;
                default:
                    // A value outside the enum throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void ExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            Expander expander = sender as Expander;
            if(expander == null)
                return;
            expander.IsExpanded = true;
        }
    }
}
