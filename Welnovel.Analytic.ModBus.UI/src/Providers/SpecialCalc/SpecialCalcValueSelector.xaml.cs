/*
 * Lets the user pick a SpecialCalc export value from a tree and exposes its path as SelectedItem.
 * Choosing an ExportParam node writes that node's Path. When the popup opens, the stored path is
 * mapped back to its node, which is expanded to, selected, scrolled into view and focused. The
 * tree has three levels: ExportData, its tables, and their params.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.SpecialCalc
{
    /// <summary>
    /// Interaction logic for SpecialCalcValueSelector.xaml
    /// </summary>
    public partial class SpecialCalcValueSelector : UserControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof (string), typeof (SpecialCalcValueSelector), new PropertyMetadata(default(string)));

        public SpecialCalcValueSelector()
        {
            InitializeComponent();
        }

        public string SelectedItem
        {
            get { return (string) GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }


        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selecting any node that is not an ExportParam leaves the stored path unchanged.
            var item = e.NewValue as ExportParam;
            if (item == null)
            {
                return;
            }

            SetValue(SelectedItemProperty, item.Path);
        }

        private void SelectValueItem(TreeView tree, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Resolves the path against the tree's items; if nothing matches, the search ends
            // silently.
            var param = SpecialCalcWrapper<double>.GetParam(tree.ItemsSource as List<ExportData>, path);
            if (param == null)
            {
                return;
            }

            var it = tree.ItemContainerGenerator.ContainerFromItem(param.Table.ExportData) as TreeViewItem;

            if (it == null)
            {
                return;
            }

            it.IsExpanded = true;

            // Measuring the just-expanded item makes it generate containers for its children.
            // Without this, ContainerFromItem on the next line would return null.
            it.Measure(new Size());
            it = it.ItemContainerGenerator.ContainerFromItem(param.Table) as TreeViewItem;
            if (it == null)
            {
                return;
            }

            it.IsExpanded = true;

            it.Measure(new Size());
            it = it.ItemContainerGenerator.ContainerFromItem(param) as TreeViewItem;
            if (it == null)
            {
                return;
            }

            it.IsSelected = true;
            it.BringIntoView();
            it.Focus();
        }

        private void PopupOpened(object sender, System.EventArgs e)
        {
            SelectValueItem(Tv, SelectedItem);
        }
    }
}
