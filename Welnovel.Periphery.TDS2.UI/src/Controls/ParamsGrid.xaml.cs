/*
 * User control wrapping the DataGrid Grd. It sorts Param rows by Info.OrderNumber, groups them by
 * Info.Group, and hides rows the filter rejects. This view setup runs on first load, whenever
 * Grd.ItemsSource changes, on Refresh, and on every GlobalFlagsManager property change, which is
 * marshalled through PanelThreadHelper.Invoke. A row is shown only if it is a Param and ExtFilter
 * accepts it.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    /// <summary>
    /// Interaction logic for ParamsGrid.xaml
    /// </summary>
    public partial class ParamsGrid : UserControl
    {
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ParamsGrid), new PropertyMetadata(null));

        
        public ParamsGrid()
        {
            InitializeComponent();
            GlobalFlagsManager.Instance.PropertyChanged += GlobalFlagsChaqnged;
        }

        private void GlobalFlagsChaqnged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PanelThreadHelper.Invoke(Refresh);
        }

        /// <summary>
        /// Set after the first Loaded, so the ItemsSource listener is registered only once, even if
        /// Loaded fires again.
        /// </summary>
        private bool _isUpdated;

        public DataGrid Grid { get { return Grd; } }

        private bool Filter(object sender)
        {
            var param = sender as Param;
            return param != null && RaiseExtFilter(param);
        }

        public event Func<Param, bool> ExtFilter;

        protected virtual bool RaiseExtFilter(Param arg)
        {
            var eh = ExtFilter;
            // With no subscriber, every Param passes; with several, the multicast call returns
            // only the last subscriber's result.
            return eh == null || eh.Invoke(arg);
        }

        public void Refresh()
        {
            GrdParams_ItemsSourceChanged(null, null);
        }

        private void GrdParamsLoaded(object sender, RoutedEventArgs e)
        {
            if(_isUpdated) { return; }
            GrdParams_ItemsSourceChanged(null, null);
            DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid)).
                AddValueChanged(Grd, GrdParams_ItemsSourceChanged);
            _isUpdated = true;
        }

        private void GrdParams_ItemsSourceChanged(object sender, EventArgs e)
        {
            // The default view is shared by every control bound to the same collection, and it is
            // null when ItemsSource is null.
            var view = CollectionViewSource.GetDefaultView(Grd.ItemsSource);
            if (view == null) { return; }
            // Clearing first keeps repeated calls from stacking duplicate sort and group
            // descriptions.
            view.SortDescriptions.Clear();
            view.GroupDescriptions.Clear();
            view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Info.OrderNumber",
                System.ComponentModel.ListSortDirection.Ascending));
            view.GroupDescriptions.Add(new PropertyGroupDescription("Info.Group"));
            view.Filter = Filter;
            view.Refresh();
        }
    }
}
