/*
 * Per-tab filter control on a state page. Menu handlers add or remove device keys in the bound
 * tab's AllowedDevices list, and each submenu's item source is rebuilt whenever that submenu
 * opens. Command handlers delete a tab or move it one step left or right in the enclosing page's
 * tab manager. Device choices come from the active profile's GC devices that have at least one
 * temperature parameter. Two static placeholder devices end the submenus as "all" entries, and the
 * handlers detect them by reference, so the same instances must be used when building the lists
 * and when handling clicks. Converters in the same file produce a visibility, a color, or the
 * second of several bound values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Pages;
using Welnovel.ModBus.Slave.UI.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public partial class AdditionalStateFilterControl
    {
        /// <summary>
        /// Placeholder placed last in the remove submenu; clicking it clears the tab's whole
        /// allowed list instead of removing one key.
        /// </summary>
        private static readonly RemoveDeviceDummy RemoveDeviceDummy = new RemoveDeviceDummy();
        /// <summary>
        /// Placeholder placed last in the add submenu; clicking it adds every device returned by
        /// GetAllDevices.
        /// </summary>
        private static readonly AddDeviceDummy AddDeviceDummy = new AddDeviceDummy();

        public AdditionalStateFilterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tab comes from the clicked button's DataContext rather than this control's own, and
        /// it is removed from the enclosing StatePage's manager; any missing link ends the handler
        /// silently.
        /// </summary>
        private void DeleteAdditionalTabClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            var tab = button.DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var statePage = this.GetVisualParent<StatePage>();
            if (statePage == null || statePage.AdditionalStateTabsManager == null)
            {
                return;
            }
            statePage.AdditionalStateTabsManager.Tabs.Remove(tab);
        }
        private void AddDeviceClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            var device = menuItem.DataContext as ChromatographDevice;
            if (device == null)
            {
                return;
            }
            var tab = DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            // Reference comparison, not equality, picks out the placeholder entry; adding all
            // devices still goes through AddDevice, so keys already present are skipped.
            if (ReferenceEquals(device, AddDeviceDummy))
            {
                foreach (var chromatographDevice in GetAllDevices())
                {
                    AddDevice(tab, chromatographDevice);
                }
            }
            else
            {
                AddDevice(tab, device);
            }
        }

        private void AddDevice(AdditionalStateTab tab, ChromatographDevice device)
        {
            // Every handler here builds the key with this same expression, so changing it in one
            // place means changing it in all of them, or lookups stop matching.
            var deviceKey = device.Param.Id.DeviceId + device.Param.Id.DeviceNumber;
            // The membership check keeps the list free of duplicates, for example when add-all
            // follows earlier single additions.
            if (tab.AllowedDevices.Contains(deviceKey))
            {
                return;
            }
            tab.AllowedDevices.Add(deviceKey);
        }

        /// <summary>
        /// Returns an empty array when no profile is active, so callers can enumerate without a
        /// null check. Otherwise it keeps devices with any parameter whose category includes the
        /// Temperature flag (HasFlag, so combined categories also count) and sorts them by order
        /// number.
        /// </summary>
        private ChromatographDevice[] GetAllDevices()
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return new ChromatographDevice[0];
            }
            return profile.State.GcDevices.Where(d => d.Params.Any(p => p.Info.Category.HasFlag(Welnovel.Panel.Common.ParamCategory.Temperature))).OrderBy(d=>d.Param.Info.OrderNumber).ToArray();
        }

        private void RemoveDeviceClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            var device = menuItem.DataContext as ChromatographDevice;
            if (device == null)
            {
                return;
            }
            var tab = DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            if (ReferenceEquals(device, RemoveDeviceDummy))
            {
                // The remove-all placeholder empties the list outright instead of removing keys
                // one at a time.
                tab.AllowedDevices.Clear();
            }
            else
            {
                var deviceKey = device.Param.Id.DeviceId + device.Param.Id.DeviceNumber;
                // Removing a key that is not in the list leaves it unchanged.
                tab.AllowedDevices.Remove(deviceKey);
            }
        }

        /// <summary>
        /// Rebuilds the remove submenu each time it opens: only known devices whose key is
        /// currently allowed, followed by the clear-all placeholder.
        /// </summary>
        private void DeleteDevicesSubMenuOpened(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            var tab = DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var devices = GetAllDevices().Where(d => tab.AllowedDevices.Contains(d.Param.Id.DeviceId + d.Param.Id.DeviceNumber)).ToList();
            devices.Add(RemoveDeviceDummy);
            // WPF throws if ItemsSource is set while Items still holds directly added entries, so
            // those are cleared before the first assignment; later openings just replace the
            // source.
            if(menuItem.ItemsSource == null)
                menuItem.Items.Clear();
            menuItem.ItemsSource = devices;
        }

        /// <summary>
        /// Rebuilds the add submenu with devices not yet allowed, followed by the add-all
        /// placeholder. With no active profile it returns before touching the menu, so the previous
        /// source stays in place.
        /// </summary>
        private void AddDeviceSubMenuOpened(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (ProfileManager.Instance.ActiveProfile == null)
            {
                return;
            }
            var tab = DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var devices = GetAllDevices().Where(d =>
            {
                var parameter = d.Param;
                return parameter != null && !tab.AllowedDevices.Contains(parameter.Id.DeviceId + parameter.Id.DeviceNumber);
            }).OrderBy(d=>d.Param.Info.OrderNumber).ToList();
            devices.Add(AddDeviceDummy);
            if(menuItem.ItemsSource == null)
                menuItem.Items.Clear();
            menuItem.ItemsSource = devices;
        }

        private void MovLeftCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting from false means every early return below leaves the command disabled.
            e.CanExecute = false;
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var tab = element.DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var statePage = this.GetVisualParent<StatePage>();
            if (statePage == null || statePage.AdditionalStateTabsManager == null)
            {
                return;
            }
            // Enabled only when the tab sits after the first position; a tab not found gives -1,
            // which also disables the command.
            e.CanExecute = statePage.AdditionalStateTabsManager.Tabs.IndexOf(tab) > 0;
        }

        private void MoveLeftCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var tabControl = Common.Helpers.VisualTreeHelperExtension.GetVisualParent<TabControl>(this);
            if (tabControl == null)
            {
                return;
            }
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var tab = element.DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var statePage = this.GetVisualParent<StatePage>();
            if (statePage == null || statePage.AdditionalStateTabsManager == null)
            {
                return;
            }
            // The move is a remove followed by an insert one slot earlier; for example, a tab at
            // index 2 ends up at index 1.
            var pos = statePage.AdditionalStateTabsManager.Tabs.IndexOf(tab);
            if (pos <= 0)
            {
                return;
            }
            statePage.AdditionalStateTabsManager.Tabs.RemoveAt(pos);
            statePage.AdditionalStateTabsManager.Tabs.Insert(pos - 1, tab);
            // Afterwards it selects the TabItem whose DataContext is the moved tab, so the moved
            // tab is the selected one.
            var ti = tabControl.Items.OfType<TabItem>().FirstOrDefault(ti1 => ti1.DataContext == tab);
            if (ti != null)
            {
                ti.IsSelected = true;
            }
        }

        private void MoveRightCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var tab = element.DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var statePage = this.GetVisualParent<StatePage>();
            if (statePage == null || statePage.AdditionalStateTabsManager == null)
            {
                return;
            }
            // With three tabs, only indexes 0 and 1 pass, because the last tab cannot move further
            // right.
            e.CanExecute = statePage.AdditionalStateTabsManager.Tabs.IndexOf(tab) < statePage.AdditionalStateTabsManager.Tabs.Count - 1;
        }

        private void MoveRightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var tabControl = Common.Helpers.VisualTreeHelperExtension.GetVisualParent<TabControl>(this);
            if (tabControl == null)
            {
                return;
            }
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            var tab = element.DataContext as AdditionalStateTab;
            if (tab == null)
            {
                return;
            }
            var statePage = this.GetVisualParent<StatePage>();
            if (statePage == null || statePage.AdditionalStateTabsManager == null)
            {
                return;
            }
            var pos = statePage.AdditionalStateTabsManager.Tabs.IndexOf(tab);
            // Repeats the CanExecute bound, since Executed can run without a fresh CanExecute
            // check.
            if (pos >= statePage.AdditionalStateTabsManager.Tabs.Count - 1)
            {
                return;
            }
            statePage.AdditionalStateTabsManager.Tabs.RemoveAt(pos);
            // For example, with three tabs a tab at index 0 is removed and reinserted at index 1.
            statePage.AdditionalStateTabsManager.Tabs.Insert(pos + 1, tab);
            var ti = tabControl.Items.OfType<TabItem>().FirstOrDefault(ti1 => ti1.DataContext == tab);
            if (ti != null)
            {
                ti.IsSelected = true;
            }
        }
    }

    /// <summary>
    /// Visible only when the value's text equals the parameter's text, ignoring case with invariant
    /// culture; for example, "Temperature" against "temperature" is Visible. A null value is
    /// Collapsed, and a null parameter compares as an empty string.
    /// </summary>
    class UniversalVisibilityConverter : Common.Helpers.ConverterBase<UniversalVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            return string.Equals(value.ToString() ?? "", (parameter != null ? parameter.ToString() : null) ?? "", StringComparison.InvariantCultureIgnoreCase)
                ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Returns the second bound value unchanged and ignores the rest; the values array must hold at
    /// least two entries.
    /// </summary>
    class DeleteDevicesSourceConverter : Common.Helpers.MultiConverterBase<DeleteDevicesSourceConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values[1];
        }
    }

    /// <summary>
    /// Integers go through ColorToIntConverter.ToColor; any other value, including null, gives
    /// transparent.
    /// </summary>
    class IntToColorConverter : Common.Helpers.ConverterBase<IntToColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is int ? ColorToIntConverter.ToColor((int)value) : System.Windows.Media.Colors.Transparent;
        }
    }
}
