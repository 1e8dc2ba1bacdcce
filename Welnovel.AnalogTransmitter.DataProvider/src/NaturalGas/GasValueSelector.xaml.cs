/*
 * Lets the user pick a gas value path from a tree in a popup and keeps the string SelectedItem in
 * step with the tree's selection both ways. Picking a GasColumn writes its Path to SelectedItem
 * and closes the popup. A new SelectedItem, or opening the popup, resolves the path through
 * GasManager's filter or value wrapper, chosen by IsFilterSelector, into table, row and column
 * objects, then walks the tree down those three levels to select the matching node.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Globalization;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    /// <summary>
    /// Interaction logic for GasValueSelector.xaml
    /// </summary>
    public partial class GasValueSelector : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a tree pick flows back to the bound source without Mode
        /// being set.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
              DependencyProperty.Register("SelectedItem",
                                          typeof(string),
                                          typeof(GasValueSelector),
                                          new FrameworkPropertyMetadata((string)null,
                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                              SelectedItemChanged));

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gvs = d as GasValueSelector;
            if (gvs == null) return;
            // IsFilterSelector is a plain property, so changing it later does not re-run this
            // selection.
            if (gvs.IsFilterSelector)
                gvs.SelectFilterItem(gvs.Tv, e.NewValue as string);
            else
                gvs.SelectValueItem(gvs.Tv, e.NewValue as string);
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(GasValueSelector), new PropertyMetadata(null));
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool IsFilterSelector { get; set; }

        public GasValueSelector()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selecting any item that is not a GasColumn leaves SelectedItem and the popup as they
            // are.
            var gc = e.NewValue as GasColumn;
            if (gc == null) return;
            // This assignment re-enters SelectedItemChanged, which walks the tree back to the same
            // node.
            SelectedItem = gc.Path;
            TreePopup.IsOpen = false;
        }

        private void SelectValueItem(TreeView tree, string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            var gb = GasManager.Instance.GasWrapper[path];
            // An unknown path, or a result missing any of the three levels, stops here without
            // touching the tree.
            if ( gb == null || gb.Table == null || gb.Row == null || gb.Column == null ) return;
            var container = tree.ItemContainerGenerator.ContainerFromItem(gb.Table) as TreeViewItem;
            if (container == null) return;
            container.IsExpanded = true;
            // Children of a newly expanded item get containers only during layout, so measuring
            // here generates them and lets the next ContainerFromItem find the row.
            container.Measure(new Size(0, 0));
            container = container.ItemContainerGenerator.ContainerFromItem(gb.Row) as TreeViewItem;
            if (container == null) return;
            container.IsExpanded = true;
            container.Measure(new Size(0, 0));
            container = container.ItemContainerGenerator.ContainerFromItem(gb.Column) as TreeViewItem;
            if (container == null) return;
            container.IsSelected = true;
            container.BringIntoView();
            container.Focus();
        }

        private void SelectFilterItem(TreeView tree, string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            // Same walk as SelectValueItem, but the path is looked up in the string filter
            // wrapper.
            var gb = GasManager.Instance.GasFiltersWrapper[path];
            if (gb == null || gb.Table == null || gb.Row == null || gb.Column == null) return;
            var container = tree.ItemContainerGenerator.ContainerFromItem(gb.Table) as TreeViewItem;
            if (container == null) return;
            container.IsExpanded = true;
            container.Measure(new Size(0, 0));
            container = container.ItemContainerGenerator.ContainerFromItem(gb.Row) as TreeViewItem;
            if (container == null) return;
            container.IsExpanded = true;
            container.Measure(new Size(0, 0));
            container = container.ItemContainerGenerator.ContainerFromItem(gb.Column) as TreeViewItem;
            if (container == null) return;
            container.IsSelected = true;
            container.BringIntoView();
            container.Focus();
        }

        private void PopupOpened(object sender, System.EventArgs e)
        {
            // Re-running the walk on open covers a SelectedItem set while the popup was closed,
            // when the tree may have had no containers and the walk stopped early.
            if (IsFilterSelector)
                SelectFilterItem(Tv, SelectedItem);
            else
                SelectValueItem(Tv, SelectedItem);
        }
    }

    internal class ValuePathConverter:IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var sp = value as string;
            if (sp == null) return null;
            // For example "A; B" displays as "A - B"; only a semicolon followed by a space is
            // replaced.
            return sp.Replace("; ", " - ");
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The display text is never parsed back, so the source is left unchanged.
            return Binding.DoNothing;
        }

        #endregion
    }
}
