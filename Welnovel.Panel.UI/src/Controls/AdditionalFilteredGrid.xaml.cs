/*
 * Shows only parameters in the AdditionalState category, filtered either by device key membership
 * in AllowedDevices or by a chromatograph device's start channel. Changing any of the three
 * dependency properties calls Refresh, which queues GrdParams.Refresh so StateFilter is re-run
 * over the items. AllowedDevices also subscribes to the current collection's CollectionChanged, so
 * adding or removing keys inside the collection refreshes the grid too.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using Welnovel.Panel.UI.Pages;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public partial class AdditionalFilteredGrid
    {
        /// <summary>
        /// Defaults to DeviceId filtering, so a fresh grid with a null AllowedDevices shows every
        /// AdditionalState parameter.
        /// </summary>
        public static readonly DependencyProperty AdditionalStateFilterTypeProperty = DependencyProperty.Register(
            "AdditionalStateFilterType", typeof(AdditionalStateFilterType), typeof(AdditionalFilteredGrid),
            new FrameworkPropertyMetadata(AdditionalStateFilterType.DeviceId, FilterTypeChanged));
        public static readonly DependencyProperty StartChannelProperty = DependencyProperty.Register(
            "StartChannel", typeof(int), typeof(AdditionalFilteredGrid),
            new FrameworkPropertyMetadata(0, StartChannelChanged));
        public static readonly DependencyProperty AllowedDevicesProperty = DependencyProperty.Register(
            "AllowedDevices", typeof(ObservableCollection<string>), typeof(AdditionalFilteredGrid),
            new FrameworkPropertyMetadata(null, AllowedDevicesChanged));

        private static void FilterTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AdditionalFilteredGrid;
            if (obj == null)
                return;

            obj.Refresh();
        }

        public AdditionalStateFilterType AdditionalStateFilterType
        {
            get { return (AdditionalStateFilterType)GetValue(AdditionalStateFilterTypeProperty); }
            set { SetValue(AdditionalStateFilterTypeProperty, value); }
        }

        private static void StartChannelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AdditionalFilteredGrid;
            if (obj == null)
                return;

            obj.Refresh();
        }

        public int StartChannel
        {
            get { return (int)GetValue(StartChannelProperty); }
            set { SetValue(StartChannelProperty, value); }
        }

        private static void AllowedDevicesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AdditionalFilteredGrid;
            if (obj == null)
                return;

            var newCollection = e.NewValue as ObservableCollection<string>;
            var oldCollection = e.OldValue as ObservableCollection<string>;

            // Detaching from the replaced collection stops its later edits from refreshing this
            // grid, and stops it holding a reference to this grid through the handler.
            if (oldCollection != null)
                oldCollection.CollectionChanged -= obj.AllowedDevicesColelctionChanged;

            if (newCollection != null)
                newCollection.CollectionChanged += obj.AllowedDevicesColelctionChanged;

            // Refreshes even when the new value is null, which switches DeviceId filtering back to
            // showing all devices.
            obj.Refresh();
        }

        private void AllowedDevicesColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        public ObservableCollection<string> AllowedDevices
        {
            get { return (ObservableCollection<string>)GetValue(AllowedDevicesProperty); }
            set { SetValue(AllowedDevicesProperty, value); }
        }

        public AdditionalFilteredGrid()
        {
            InitializeComponent();
        }

        private void Refresh()
        {
            // The grid refresh is queued through PanelThreadHelper.BeginInvoke rather than run
            // inline, so it happens after the property or collection change returns.
            PanelThreadHelper.BeginInvoke(() => GrdParams.Refresh());
        }

        private bool StateFilter(object obj)
        {
            var param = obj as Param;

            // Items that are not a Param, that lack Info or Tag, or whose category flags do not
            // include AdditionalState are always hidden, whatever the filter type.
            if (param == null || param.Info == null || param.Tag == null || !param.Info.Category.HasFlag(ParamCategory.AdditionalState))
                return false;

            switch (AdditionalStateFilterType)
            {
                case AdditionalStateFilterType.DeviceId:
                    // A null AllowedDevices means no device restriction; otherwise the built key
                    // must appear in the collection exactly.
                    return AllowedDevices == null || AllowedDevices.Contains(GetDeviceId(param));
                case AdditionalStateFilterType.StartChannel:
                    // In StartChannel mode the Tag must be a ChromatographDevice; any other Tag
                    // hides the item.
                    var device = param.Tag as Analysing.ChromatographDevice;
                    if (device == null)
                        return false;
                    return device.StartChannel == StartChannel;
                default:
                    // Any filter type other than the two handled ones hides every item.
                    return false;
            }
        }

        private string GetDeviceId(Param param)
        {
            // The result is a string, so the two parts are joined as text with no separator; for
            // example DeviceId "ABC" and DeviceNumber 1 give "ABC1".
            return param.Id.DeviceId + param.Id.DeviceNumber;
        }
    }
}
