/*
 * Shows the admin-only calibration tab, which turns button clicks into autosampler calibration
 * requests on the device reached through the DataContext. The DataContext should be a
 * PperipheralTabContext whose PeripheralDevice is a Device. Both the private Device property and
 * ButtonClick look it up that way on every call, so nothing is cached and a new context takes
 * effect at once. Most handlers call SetCalibration with one fixed AsCalibration value. The three
 * Reset handlers instead build an AsActionNotificationPacket with ControlValue 0x01 and send it
 * with SendPacket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.Scheduler.UI.UserControls;

namespace ZensaTia.Peripheral.UI.Controls
{
    /// <summary>
    /// CalibrationControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CalibrationControl : UserControl, ITabControl
    {
        /// <summary>
        /// Yields every AsCalibration member, ordered by underlying value as Enum.GetValues returns
        /// them. OfType turns the untyped Array into a typed sequence, and a new sequence is built
        /// on each get.
        /// </summary>
        public IEnumerable<AsCalibration> Calibrations { get { return Enum.GetValues(typeof(AsCalibration)).OfType<AsCalibration>(); } }

        public CalibrationControl()
        {
            this.InitializeComponent();
        }

        public string TabName
        {
            get { return Properties.Resources.CalibrationControl_TabName_Calibration; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.OnlyInAdminMode; }
        }

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public bool IsChecked { get; set; }
        #region get: UI;Calibration%
        /// <summary>
        /// Each guard returns silently, so a click does nothing if the context is not a tab
        /// context, the device is not a Device, or the sender is not a FrameworkElement. The last
        /// step unboxes the sender's DataContext as AsCalibration, so the clicked element must be
        /// bound to one such value, such as an item of Calibrations; any other type fails the cast.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            var tab = this.DataContext as PperipheralTabContext;
            if (tab == null)
                return;
            
            var asDevice = tab.PeripheralDevice as Device;
            if (asDevice == null)
                return;
            
            var sd = sender as FrameworkElement;
            if (sd == null)
                return;
            
            asDevice.SetCalibration((AsCalibration)sd.DataContext);
        }
        /// <summary>
        /// Resolved again from DataContext on each access. It is null when the context is not a
        /// PperipheralTabContext or its device is not a Device.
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
        #endregion
        #region 자동분석 프론트 버튼 콜백
        //===================================================================
        // Front
        private void FrontInletHeightCalibration(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.FrontAutosamplerInjectionHeightCalibration);
        }

        private void FrontTrayHeightCalibration(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.FrontAutosamplerSampleBottleHeightCalibration);
        }

        private void FrontReset(object sender, RoutedEventArgs e)
        {
            // Reset is an action packet, not a calibration: ControlValue 0x01 aimed at
            // AutoSamplerNumber.Front, the same value BackReset and PlateReset send to their own
            // targets.
            var packet = new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Front, ControlValue = 0x01 };
            this.Device.SendPacket(packet);
        }
        //===================================================================
        #endregion
        #region 자동분석 백 버튼 콜백
        //===================================================================
        // Back
        private void BackInletHeightCalibration(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.BackAutosamplerInjectionHeightCalibration);
        }

        private void BackTrayHeightCalibration(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.BackAutosamplerSampleBottleHeightCalibration);
        }

        private void BackReset(object sender, RoutedEventArgs e)
        {
            var packet = new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.Back, ControlValue = 0x01 };
            this.Device.SendPacket(packet);            
        }
        //===================================================================
        #endregion
        #region 자동분석 플레이트 버튼 콜백
        //===================================================================
        // Plate
        private void PlateFirst(object sender, RoutedEventArgs e)
        {
            // The four plate handlers map in order to A150SampleTrayCalibrationStep1 through
            // Step4. Nothing here chains them; each click sends exactly one step.
            this.Device.SetCalibration(AsCalibration.A150SampleTrayCalibrationStep1);
        }

        private void PlateNext(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.A150SampleTrayCalibrationStep2);
        }

        private void PlateThird(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.A150SampleTrayCalibrationStep3);
        }

        private void PlateFourth(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.A150SampleTrayCalibrationStep4);
        }
        
        private void PlateFrontTray(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.FrontAutosamplerSampleCalibration);
        }

        private void PlateBackTray(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.BackAutosamplerSampleCalibration);
        }

        private void PlateBarcode(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.BarcodeReadingCalibration);
        }

        /// <summary>
        /// Sends PrepareForCalibration. The control keeps no state, so it does not track whether
        /// this came before the tray or step calibrations.
        /// </summary>
        private void PlateAdjustReady(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.PrepareForCalibration);
        }

        private void PlateAdjustReturn(object sender, RoutedEventArgs e)
        {
            this.Device.SetCalibration(AsCalibration.CalibrationReset);
        }

        private void PlateReset(object sender, RoutedEventArgs e)
        {
            // Plate reset goes to AutoSamplerNumber.SampleTray150 with the same 0x01 reset value as the
            // front and back samplers.
            var packet = new AsActionNotificationPacket() { AutoSampler = AutoSamplerNumber.SampleTray150, ControlValue = 0x01 };
            this.Device.SendPacket(packet);     
        }

        //===================================================================
        #endregion
    }
}
