/*
 * Backs the configuration page, a lazily created singleton that owns the commands shown in its
 * companion toolbar control. ExternalControl builds that control once and hands it the
 * delete-device and save-column-config commands. Those commands read the page's ConfigGrid: the
 * selected row for column config, and the first expanded device group for deletion. Reset clears
 * the page's DataContext and drops the singleton, so the next Instance read builds a fresh page.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.ColumnUtils;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for ConfigPage.xaml
    /// </summary>
    public partial class ConfigPage : IPanelPage
    {
        /// <summary>
        /// Cached singleton; Reset sets it back to null so that Instance creates a new page.
        /// </summary>
        internal static ConfigPage _instance;
        private UserControl _externalControl;
        private ICommand _deleteDeviceCommand;        
        private ICommand _saveColumnConfigCommand;

        private ConfigPage()
        {
            InitializeComponent();
        }

        public static ConfigPage Instance
        {
            get
            {
                return _instance ?? (_instance = new ConfigPage());
            }

        }

        /// <summary>
        /// Created on first use and cached, so the control built by ExternalControl and any later
        /// caller share one command object.
        /// </summary>
        private ICommand DeleteDeviceCommand
        {
            get
            {
                return _deleteDeviceCommand ??
                       (_deleteDeviceCommand =
                        new SimpleCommand(Properties.Resources.ConfigPageEx_DeleteDevice, CommandDeleteDeviceExecuted, CommandDeleteDeviceCanExecute));
            }
        }

        private ICommand SaveColumnConfigCommand
        {
            get
            {
                return _saveColumnConfigCommand ??
                       (_saveColumnConfigCommand =
                        new SimpleCommand(Properties.Resources.SaveColumnConfig, CommandSaveColumnConfigExecute, CommandSaveColumnConfigCanExecute));
            }
        }

        /// <summary>
        /// Enabled only when the grid's selected item is a Param whose Id.DeviceId equals "J"; any
        /// other selection, or none, disables saving.
        /// </summary>
        private bool CommandSaveColumnConfigCanExecute(ICommand arg1, object arg2)
        {            
            var param = ConfigGrid.SelectedItem as Param;
            if (param == null)
            {
                return false;
            }
            if (param.Id.DeviceId != "J")
            {
                return false;
            }
            return true;
        }

        private void CommandSaveColumnConfigExecute(ICommand arg1, object arg2)
        {
            // The checks are repeated so that a direct Execute call made while another row is
            // selected does nothing.
            var param = ConfigGrid.SelectedItem as Param;
            if (param == null)
            {
                return;
            }
            if (param.Id.DeviceId != "J")
            {
                return;
            }
            ColumnConfigurator.Instance.SaveColumnConfig(param);            
        }

        /// <summary>
        /// The device comes from the grid's grouping: the first expanded Expander in ConfigGrid's
        /// visual tree carries a CollectionViewGroup whose Name is the ChromatographDevice. If
        /// several groups are expanded, the first in visual-tree order decides which device is
        /// meant.
        /// </summary>
        private bool CommandDeleteDeviceCanExecute(ICommand command, object o)
        {
            if (ProfileManager.Instance.ActiveProfile == null)
            {
                return false;
            }
            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentAddDeviceSupport;
            var expander = ConfigGrid.GetVisualChildren<Expander>().FirstOrDefault(e => e.IsExpanded);
            if (expander == null)
            {
                return false;
            }
            var item = expander.DataContext as System.Windows.Data.CollectionViewGroup;
            if (item == null)
            {
                return false;
            }
            var device = item.Name as ChromatographDevice;
            if (device == null)
            {
                return false;
            }
            // Deletion also needs the active instrument to support adding devices and to agree
            // that this protocol name and index may be removed.
            return instrument != null && instrument.CanRemoveDevice(device.ProtocolName, device.Index);
        }

        private void CommandDeleteDeviceExecuted(ICommand command, object o)
        {
            if (ProfileManager.Instance.ActiveProfile == null)
            {
                return;
            }
            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentAddDeviceSupport;
            if (instrument == null) return;
            var expander = ConfigGrid.GetVisualChildren<Expander>().FirstOrDefault(e => e.IsExpanded);
            if (expander == null) 
                return;
            var item = expander.DataContext as System.Windows.Data.CollectionViewGroup;
            if (item == null) 
                return;
            var device = item.Name as ChromatographDevice;
            if (device == null)
                return;
            // The device is identified by protocol name plus index, the same pair that
            // CanRemoveDevice was asked about.
            instrument.RemoveDevice(device.ProtocolName, device.Index);
        }


        /// <summary>
        /// Built once, with both commands assigned at creation, so the control always receives this
        /// page's cached command instances.
        /// </summary>
        public FrameworkElement ExternalControl
        {
            get
            {
                return _externalControl ??
                       (_externalControl =
                        new ConfigPageExternalControl()
                        {
                            CommandDeleteDevice = DeleteDeviceCommand,
                            CommandSaveColumnConfig = SaveColumnConfigCommand,
                        });
            }
        }


        public string CurrentHelpKey
        {
            get
            {
                // The help key is "Config_" plus the selected tab's Tag. For example, a Tag of
                // "Devices" gives "Config_Devices", a null Tag gives "Config_", and no selected
                // TabItem gives null.
                var tabItem = Tc.SelectedItem as TabItem;
                return tabItem != null ? string.Format("Config_{0}", tabItem.Tag) : null;
            }
        }

        public void Reset()
        {
            // Clearing DataContext is queued through PanelThreadHelper.BeginInvoke and can run
            // after _instance is already null; code still holding the old page keeps that
            // instance.
            PanelThreadHelper.BeginInvoke(() => DataContext = null);
            _instance = null;
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
        }

        public void ActivateFirmwareTab()
        {
            // Switches the tab control to the firmware tab, so CurrentHelpKey then follows that
            // tab's Tag.
            Tc.SelectedItem = TiFirmwares;
        }
    }
}
