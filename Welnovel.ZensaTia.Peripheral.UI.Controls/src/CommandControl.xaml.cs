/*
 * Shows the admin-only command tab, where each button sends one AsActionNotificationPacket to the
 * Device reached through the DataContext. A packet carries only a target (SequenceControl, Front,
 * Back or SampleTray150) and a ControlValue. Across the handlers, Start sends 0x03, Stop 0x02 and
 * Reset 0x01. The device is looked up again on every click, so no state is held between calls and
 * the handlers can run in any order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Scheduler.UI.UserControls;

namespace ZensaTia.Peripheral.UI.Controls
{
    /// <summary>
    /// CommandControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CommandControl : UserControl, ITabControl
    {
        public CommandControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Null when DataContext is not a PperipheralTabContext or its PeripheralDevice is not a
        /// Device. It is read on each access rather than stored.
        /// </summary>
        private Device Device
        {
            get
            {
                var tab = this.DataContext as PperipheralTabContext;
                if (tab == null)
                    return null;

                return tab.PeripheralDevice as Device;
            }
        }
        #region 동작 콜백
        //===================================================================
        // Sequence
        private void SequenceStart(object sender, RoutedEventArgs e)
        {
            // Uses the same start value, 0x03, as the per-sampler Start buttons, but addressed to
            // SequenceControl rather than to one sampler.
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.SequenceControl, ControlValue = 0x03 });
        }

        private void SequenceStop(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.SequenceControl, ControlValue = 0x02 });
        }
        
        //===================================================================

        //===================================================================
        // Front
        private void FrontStart(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Front, ControlValue = 0x03 });
        }

        private void FrontStop(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Front, ControlValue = 0x02 });
        }

        private void FrontReset(object sender, RoutedEventArgs e)
        {
            // Same packet that CalibrationControl.FrontReset sends, so either tab resets the front
            // sampler the same way.
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Front, ControlValue = 0x01 });
        }
        //===================================================================

        //===================================================================
        // Back
        private void BackStart(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Back, ControlValue = 0x03 });
        }

        private void BackStop(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Back, ControlValue = 0x02 });
        }

        private void BackReset(object sender, RoutedEventArgs e)
        {
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Back, ControlValue = 0x01 });
        }
        //===================================================================

        //===================================================================
        // Plate
        private void SamplePlateReset(object sender, RoutedEventArgs e)
        {
            // The plate has only a reset here, sent with 0x01 to AutoSamplerNumber.SampleTray150.
            this.Device.SendPacket(new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.SampleTray150, ControlValue = 0x01 });
        }
        //===================================================================
        #endregion

        public string TabName
        {
            // The text comes from the assembly's resources, so it follows the resource culture
            // rather than being fixed here.
            get { return Properties.Resources.CommandControl_TabName_Commands; }
        }

        public VisibilityType VisibilityType
        {
            // Limits this tab to admin mode, like the calibration and configuration tabs.
            get { return VisibilityType.OnlyInAdminMode; }
        }

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public bool IsChecked { get; set; }
        
    }
}
