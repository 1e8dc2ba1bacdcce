/*
 * Code-behind for a WPF control that lists PropertyItem rows. It exposes the source, selection,
 * grouping, row context menu and read-only state as dependency properties. Changing IsGrouping
 * rebuilds the group descriptions of the PropertyItemsViewSource resource. The expand, collapse
 * and invert handlers walk the whole visual tree of the control and set every Expander it
 * contains.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    /// <summary>
    /// Interaction logic for PropertyGrid.xaml
    /// </summary>
    public partial class PropertyGrid
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<PropertyItem>), typeof(PropertyGrid));
        /// <summary>
        /// SelectedItem binds two-way by default, so a plain binding in markup writes the user's
        /// selection back to its source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(PropertyItem), typeof(PropertyGrid), new FrameworkPropertyMetadata(default(PropertyItem), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsGroupingProperty = DependencyProperty.Register(
            "IsGrouping",
            typeof(bool),
            typeof(PropertyGrid),
            new FrameworkPropertyMetadata((o, e) =>
            {
                var frameworkElement = o as FrameworkElement;
                if (frameworkElement == null)
                    return;

                var viewSource = frameworkElement.Resources["PropertyItemsViewSource"] as CollectionViewSource;
                if (viewSource == null)
                    return;

                if (!(e.NewValue is bool))
                    return;

                // Clearing first means that turning grouping off leaves the view ungrouped, and
                // turning it on never adds a second Group description.
                viewSource.GroupDescriptions.Clear();
                if ((bool)e.NewValue)
                    viewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            }));

        public static readonly DependencyProperty RowContextMenuProperty = DependencyProperty.Register("RowContextMenu", typeof(ContextMenu), typeof(PropertyGrid));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PropertyGrid));

        public IEnumerable<PropertyItem> ItemsSource
        {
            get { return (IEnumerable<PropertyItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public PropertyItem SelectedItem
        {
            get { return (PropertyItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsGrouping
        {
            get { return (bool)GetValue(IsGroupingProperty); }
            set { SetValue(IsGroupingProperty, value); }
        }

        public ContextMenu RowContextMenu
        {
            get { return (ContextMenu)GetValue(RowContextMenuProperty); }
            set { SetValue(RowContextMenuProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Depth-first, pre-order walk that yields every descendant, not only direct children, and
        /// recurses into each child right after yielding it.
        /// </summary>
        private static IEnumerable<DependencyObject> GetChildren(DependencyObject visual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); ++i)
            {
                var child = VisualTreeHelper.GetChild(visual, i);
                yield return child;
                foreach (var subChild in GetChildren(child))
                    yield return subChild;
            }
        }

        /// <summary>
        /// With true or false, every Expander found is set to that value. With null, each Expander
        /// is flipped on its own, so a mix of open and closed groups stays mixed but inverted.
        /// </summary>
        private static void ExpandChildren(DependencyObject visual, bool? expand)
        {
            foreach (var expander in GetChildren(visual).OfType<Expander>())
            {
                if (expand.HasValue)
                    expander.IsExpanded = expand.Value;
                else
                    expander.IsExpanded = !expander.IsExpanded;
            }
        }

        private void OnExpandGroups(object sender, RoutedEventArgs e)
        {
            ExpandChildren(this, true);
        }

        private void OnCollapseGroups(object sender, RoutedEventArgs e)
        {
            ExpandChildren(this, false);
        }

        private void OnInvertGroups(object sender, RoutedEventArgs e)
        {
            ExpandChildren(this, null);
        }

        public PropertyGrid()
        {
            InitializeComponent();
        }
    }
}
