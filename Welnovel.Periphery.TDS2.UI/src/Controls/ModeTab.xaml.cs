/*
 * Tab that manages TdsMode parameter sets shown in the CbModes combo box, whose ItemsSource is a
 * TdsModes collection and whose Tag holds the TdsDevice. Four plugin commands, taken from XAML
 * resources, add, remove, reset and apply modes. Each Execute repeats the guards of its
 * CanExecute, so a call made when they do not hold does nothing. New and reset modes copy the
 * device's current AllParams, which needs a connected channel. Applying a mode runs on a queued
 * worker item. When the tab becomes visible with nothing selected, the first mode is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.UI.Common;
using Welnovel.Periphery.TDS2.UI.Helpers;
using Welnovel.Periphery.TDS2.UI.Properties;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    using PluginCommand = Welnovel.Periphery.TDS2.UI.Helpers.PluginCommand;
    /// <summary>
    /// Interaction logic for ModeTab.xaml
    /// </summary>
    public partial class ModeTab : UserControl, ITabControl
    {
        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof (bool), typeof (ModeTab), new PropertyMetadata(false));


        public string SelectedModeId
        {
            get { return (string) GetValue(SelectedModeIdProperty); }
            set { SetValue(SelectedModeIdProperty, value); }
        }

        public static readonly DependencyProperty SelectedModeIdProperty =
            DependencyProperty.Register("SelectedModeId", typeof (string), typeof (ModeTab), new PropertyMetadata(null));

        public ModeTab()
        {
            InitializeComponent();
        }

        public string TabName => Properties.Resources.TDAMode;

        public VisibilityType VisibilityType => VisibilityType.Always;

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return Resources["AddModeCommand"] as IPluginCommand;
                // The resource keys are looked up by exact string, so they must match the keys
                // declared in the XAML character for character.
                yield return Resources["RemoveModeComamnd"] as IPluginCommand;
                yield return Resources["ResetModeComamnd"] as IPluginCommand;
                yield return Resources["RunModeCommand"] as IPluginCommand;
            }
        }

        private bool AddModeCanExecute(PluginCommand arg)
        {
            return true;
        }

        ///<summary>
        ///执行创建模式命令。
        ///</summary>
        /// <param name="obj"> 传入命令的参数 </param>
        private void AddModeExecute(PluginCommand obj)
        {
            // If CreateMode returns null because no device is connected, a blank mode is added
            // instead that copies the first mode's State, or gets a null State when the list is
            // empty.
            var modes = CbModes.ItemsSource as TdsModes;
            if (modes == null) { return; }
            var mode = modes.FirstOrDefault();
            modes.Add(CreateMode() ?? new TdsMode { State = mode?.State });
        }

        private TdsMode CreateMode()
        {
            var ret = new TdsMode();

            // A throwaway element binds its Tag to "PeripheralDevice" on this control's
            // DataContext, so the device can be read here without knowing the DataContext type.
            var fe = new FrameworkElement();
            fe.SetBinding(TagProperty, new Binding("PeripheralDevice") {Source = DataContext});
            var device = fe.Tag as TdsDevice;
            if (device == null || !device.Communication.Channel.IsConnected) { return null; }
            // The params are snapshotted into an array before they are copied into the new mode.
            var @params = device.Instrument.AllParams.ToArray();
            ret.UpdateParams(@params);
            return ret;
        }

        private bool RemoveModeCanExecute(PluginCommand arg)
        {
            // Removal needs at least two modes, so one always remains, and the default parameter
            // set with the fixed id below can never be removed.
            if (CbModes.Items.Count < 2) { return false; }
            if (!(CbModes.ItemsSource is TdsModes)) { return false; }
            var currentMode = CbModes.SelectedItem as TdsMode;
            //默认参数集不可删除。
            return currentMode != null && currentMode.Id != "{96023b5d-53d9-4311-b24d-003069bdd85b}";
        }

        ///<summary>
        ///执行删除模式命令。
        ///</summary>
        /// <param name="obj"> 传入命令的参数 </param>
        private void RemoveModeExecute(PluginCommand obj)
        {
            if (CbModes.Items.Count < 2) { return; }
            var modes = CbModes.ItemsSource as TdsModes;
            if (modes == null) { return; }
            var currentMode = CbModes.SelectedItem as TdsMode;
            if (currentMode == null) { return; }
            modes.Remove(currentMode);
            // After a removal the last mode is selected; for example, removing one of 3 modes
            // leaves 2, and index 1 is selected.
            CbModes.SelectedIndex = modes.Count - 1;
        }

        private bool Filter(Param param)
        {
            // HasFlag requires every bit of Normal_Color_Dynamic to be set, and names containing
            // '#' are excluded.
            return param.Info.Category.HasFlag(ParamCategory.Normal_Color_Dynamic) && !param.Info.Name.Contains("#");
        }

        private bool ResetModeCanExecute(PluginCommand arg)
        {
            var dev = CbModes.Tag as TdsDevice;
            return dev != null && dev.Communication.Channel.IsConnected;
        }

        ///<summary>
        ///执行重置模式命令。
        ///</summary>
        /// <param name="obj"> 传入命令的参数 </param>
        private void ResetModeExecute(PluginCommand obj)
        {
            var device = CbModes.Tag as TdsDevice;
            if (device == null || !device.Communication.Channel.IsConnected) { return; }
            if (!(CbModes.ItemsSource is TdsModes)) { return; }
            var currentMode = CbModes.SelectedItem as TdsMode;
            if (currentMode == null) { return; }
            var @params = device.Instrument.AllParams.ToArray();
            // The mode's current params are cleared first, then refilled from a snapshot of the
            // device's AllParams.
            currentMode.RemoveParams(currentMode.Params.ToArray());
            currentMode.UpdateParams(@params);
        }

        private void ControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible matters; hiding the tab changes nothing.
            if (!true.Equals(e.NewValue)) { return; }
            if (CbModes.SelectedIndex < 0 && CbModes.Items.Count > 0)
            {
                CbModes.SelectedIndex = 0;
            }
        }

        private bool RunModeCommandCanExecute(PluginCommand arg)
        {
            TdsDevice device = CbModes.Tag as TdsDevice;
            if(device == null || !device.Communication.Channel.IsConnected)
            {
                return false;
            }
            var stage = device.Instrument.State.Stage;
            // Applying a mode is allowed only while the instrument is idle (Waiting or Ready, as
            // InstrumentWrapper.IsIdle).
            return stage == TdsInstrumentStage.Waiting ||
                   stage == TdsInstrumentStage.Ready;
        }

        private void RunModeCommandExecuted(PluginCommand obj)
        {
            var device = CbModes.Tag as TdsDevice;
            if (device == null || !device.Communication.Channel.IsConnected) { return; }
            var mode = CbModes.SelectedItem as TdsMode;
            if (mode == null) { return; }
            // ApplyMode runs off the UI thread, using the device and mode captured when the
            // command was executed.
            PanelThreadHelper.QueueUserWorkItem(() => {
                device.Instrument.ApplyMode(mode);
            });
        }
    }
}
