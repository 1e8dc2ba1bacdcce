/*
 * Popup picker that shows gas data in the tree Tv and exposes the picked node's path string as
 * SelectedItem. Picking a column, or a row without columns, writes that node's Path to
 * SelectedItem and closes the popup. A new SelectedItem value and each popup opening pass the
 * current path to SelectItem together with Tv.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.NaturalGas
{
    /// <summary>
    /// GasValueSelector.xaml 的交互逻辑
    /// </summary>
    public partial class GasValueSelector : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a plain XAML binding on SelectedItem pushes tree picks back
        /// to the source. The callback runs on every value change, including changes made from the
        /// source side.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(string), typeof(GasValueSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedItemChanged));

        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GasValueSelector selector = d as GasValueSelector;
            if (selector == null)
            {
                return;
            }

            selector.SelectItem(selector.Tv, e.NewValue as string);
        }

        public string SelectedItem
        {
            get
            {
                return (string)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        public GasValueSelector()
        {
            InitializeComponent();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GasColumn column = e.NewValue as GasColumn;
            if (column != null)
            {
                SelectedItem = column.Path;
                TreePopup.IsOpen = false;
            }

            // A row that has columns keeps the popup open so that one of its columns can be
            // picked. For example, a row with two columns does nothing here, while a row with no
            // columns commits its own Path.
            GasRow row = e.NewValue as GasRow;
            if (row != null)
            {
                if (!row.Columns.Any())
                {
                    SelectedItem = row.Path;
                    TreePopup.IsOpen = false;
                }
            }
        }

        private void SelectItem(TreeView tree, string path)
        {
           
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            SelectItem(Tv, SelectedItem);
        }
    }

    /// <summary>
    /// As a Freezable it can sit in XAML resources and still take part in bindings, so its
    /// DataContext can carry an element into a converter parameter.
    /// </summary>
    class BindProxy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register(nameof(DataContext), typeof(object), typeof(BindProxy), new PropertyMetadata(null));
        public object DataContext
        {
            get
            {
                return GetValue(DataContextProperty);
            }
            set
            {
                SetValue(DataContextProperty, value);
            }
        }

        /// <summary>
        /// Freezable needs this factory to create new instances when it clones or freezes.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindProxy();
        }
    }
}
