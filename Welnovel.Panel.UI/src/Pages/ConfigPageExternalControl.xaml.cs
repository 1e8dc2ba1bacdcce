/*
 * Handles the configuration toolbar: refresh, apply, save, remove-config and add-device act on
 * ProfileManager's active profile and its instrument. Each feature is used only when the
 * instrument implements the matching interface. Refresh, apply and save share one enabling rule:
 * an active instrument with no stage in Prerun. The delete-device and save-column-config commands
 * are not defined here; they arrive through two dependency properties that
 * ConfigPage.ExternalControl sets when it creates this control.
 */
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for ConfigPageExternalControl.xaml
    /// </summary>
    public partial class ConfigPageExternalControl
    {
        public ConfigPageExternalControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null; the command is supplied from outside, so this control holds no delete
        /// logic of its own.
        /// </summary>
        public static readonly DependencyProperty CommandDeleteDeviceProperty = DependencyProperty.Register("CommandDeleteDevice",
                                                                                                             typeof(ICommand),
                                                                                                             typeof(ConfigPageExternalControl),
                                                                                                             new PropertyMetadata(
                                                                                                               null));
        public ICommand CommandDeleteDevice
        {
            get { return (ICommand)GetValue(CommandDeleteDeviceProperty); }
            set { SetValue(CommandDeleteDeviceProperty, value); }
        }


        /// <summary>
        /// Same pattern as CommandDeleteDeviceProperty, carrying the save-column-config command.
        /// </summary>
        public static readonly DependencyProperty CommandSaveColumnConfigProperty = DependencyProperty.Register("CommandSaveColumnConfig",
                                                                             typeof(ICommand),
                                                                             typeof(ConfigPageExternalControl),
                                                                             new PropertyMetadata(
                                                                               null));
        public ICommand CommandSaveColumnConfig
        {
            get { return (ICommand)GetValue(CommandSaveColumnConfigProperty); }
            set { SetValue(CommandSaveColumnConfigProperty, value); }
        }

        private void CommandRefreshCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stage is a collection, and All is true when it is empty, so an instrument with no
            // stages counts as ready; a single Prerun stage disables refresh.
            e.CanExecute =
                ProfileManager.Instance.ActiveProfile != null
                && ProfileManager.Instance.ActiveProfile.Instrument != null
                && ((IMultipleStartInstrument)ProfileManager.Instance.ActiveProfile.Instrument).Stage.All(s => s != InstrumentStage.Prerun);
        }

        private void CommandRefreshExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The profile is captured before Disconnect so that the same profile is reconnected
            // afterwards.
            var profile = ProfileManager.Instance.ActiveProfile;
            ProfileManager.Instance.Disconnect();
            int i = 0;
            // Polls IsConnected once a second for at most five seconds (i takes the values 0 to 4
            // inside the loop), then waits one more second regardless. Reconnection therefore
            // starts one to six seconds later, and the handler blocks its thread for that whole
            // time.
            while (profile.Instrument.IsConnected && i++ < 5)
            {
                Thread.Sleep(1000);
            }
            Thread.Sleep(1000);
            ProfileManager.Instance.Connect(profile);
        }

        private void CommandApplyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute =
                ProfileManager.Instance.ActiveProfile != null
                && ProfileManager.Instance.ActiveProfile.Instrument != null
                && ((IMultipleStartInstrument)ProfileManager.Instance.ActiveProfile.Instrument).Stage.All(s => s != InstrumentStage.Prerun);
        }

        private void CommandApplyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null || profile.Instrument == null) return;
            // Navigation to the state page is triggered first. RunConfig is then handed to
            // PanelThreadHelper.QueueUserWorkItem rather than called inline, so this handler does
            // not wait for it.
            GlobalCommands.NavigateToState.Execute(sender);            
            PanelThreadHelper.QueueUserWorkItem(() => profile.Instrument.RunConfig());
        }

        private void AddDeviceClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            // The clicked menu item's DataContext is passed unchanged as the device description;
            // if the instrument does not implement IInstrumentAddDeviceSupport, the click does
            // nothing.
            var deviceInfo = menuItem.DataContext;
            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentAddDeviceSupport;
            if (instrument != null)
            {
                instrument.AddDevice(deviceInfo);
            }
        }

        private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute =
                ProfileManager.Instance.ActiveProfile != null
                && ProfileManager.Instance.ActiveProfile.Instrument != null
                && ((IMultipleStartInstrument)ProfileManager.Instance.ActiveProfile.Instrument).Stage.All(s => s != InstrumentStage.Prerun);
        }

        private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            var saveConfigSupport = profile.Instrument as IInstrumentSaveConfigSupport;
            if (saveConfigSupport == null) return;
            // The audit entry is written first, then the configuration is sent, and the popup with
            // the same text appears only after SaveConfigToInstrument returns.
            InstrumentAudit.Added(Properties.Resources.ConfigPageExternalControl_ConfigSaved);
            saveConfigSupport.SaveConfigToInstrument();
            PopupMessageService.ShowMessage(Properties.Resources.ConfigPageExternalControl_ConfigSaved);
        }

        private void CommandRemoveConfigCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, so a missing profile or an instrument without IRemoveConfigSupport
            // leaves the command off; otherwise CanRemove decides.
            e.CanExecute = false;
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            var instrument = profile.Instrument as IRemoveConfigSupport;
            if (instrument == null) return;
            e.CanExecute = instrument.CanRemove;
        }

        private void CommandRemoveConfigExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            var instrument = profile.Instrument as IRemoveConfigSupport;
            // CanRemove is checked again because the instrument's state can change after the
            // command was last enabled.
            if (instrument == null || !instrument.CanRemove) return;
            // Removal happens only after confirmation; declining does nothing.
            MessageHelper.Confirm(
                Properties.Resources.ConfigPageExternalControl_CommandRemoveConfig, Ph.P(),
                instrument.RemoveConfig, () => { });
        }
    }
}
