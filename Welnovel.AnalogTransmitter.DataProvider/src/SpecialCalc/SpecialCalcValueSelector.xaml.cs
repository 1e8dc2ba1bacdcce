/*
 * A drop-down control that lets the user pick one report parameter from a tree in a popup, with
 * three levels: report, table and parameter. Choosing a parameter stores its Path string in
 * SelectedItem. When the popup opens or the tree becomes visible, the stored path is resolved back
 * to its parameter and the matching tree nodes are expanded and selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    /// <summary>
    /// Логика взаимодействия для SpecialCalcValueSelector.xaml
    /// </summary>
    public partial class SpecialCalcValueSelector : UserControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(string), typeof(SpecialCalcValueSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(List<ExportData>), typeof(SpecialCalcValueSelector), new PropertyMetadata(null));

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public List<ExportData> ItemsSource
        {
            get { return (List<ExportData>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public SpecialCalcValueSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Report and table nodes are ignored, so SelectedItem only ever holds a parameter path.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var param = e.NewValue as ExportParam;
            if (param == null)
                return;

            SetValue(SelectedItemProperty, param.Path);
        }

        /// <summary>
        /// Resolves the path against the tree's own items, then walks the containers from report to
        /// table to parameter. Expanding an item and measuring it makes its child containers exist
        /// for the next ContainerFromItem lookup. If any level has no container yet, the walk stops
        /// there, leaving the tree partly expanded.
        /// </summary>
        void SelectValueItem(TreeView tree, string path)
        {
            // GetParam is static and does not depend on the type argument, so the double instance
            // serves only to reach it.
            var param = SpecialCalcWrapper<double>.GetParam(tree.ItemsSource as List<ExportData>, path);
            if (param == null)
                return;
            if (string.IsNullOrEmpty(path))
                return;

            var item = tree.ItemContainerGenerator.ContainerFromItem(param.Table.ExportData) as TreeViewItem;
            if (item == null)
                return;
            item.IsExpanded = true;
            item.Measure(new Size());
            item.BringIntoView();
            item = item.ItemContainerGenerator.ContainerFromItem(param.Table) as TreeViewItem;
            if (item == null)
                return;
            item.IsExpanded = true;
            item.Measure(new Size());
            item.BringIntoView();
            item = item.ItemContainerGenerator.ContainerFromItem(param) as TreeViewItem;
            if (item == null)
                return;
            item.IsSelected = true;
            item.BringIntoView();
            item.Focus();
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            // Re-selects on each opening, because the popup's tree may have been rebuilt since the
            // last selection.
            SelectValueItem(Tv, SelectedItem);
        }

        public Popup Popup => TreePopup;

        private void TvVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool, so this comparison handles it without a cast.
            if (true.Equals(e.NewValue))
            {
                SelectValueItem(Tv, SelectedItem);
            }
        }
    }
}
