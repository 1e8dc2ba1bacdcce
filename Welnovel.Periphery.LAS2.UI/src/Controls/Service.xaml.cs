/*
 * Admin-only diagnostics tab that lets a user pick service options and send test commands to the
 * autosampler. The device is read from the data context each time the context changes. The
 * checkboxes and the mode switch write codes into the model's Service object. The start command
 * sends Init followed by a RunTest that carries those codes, and it is enabled only while a device
 * is present and its channel is connected.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Periphery.LAS2.UI.ColumnControl;
using Welnovel.Periphery.LAS2.UI.ComandControls;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using LasResources = Welnovel.Periphery.LAS2.Properties.Resources;

namespace Welnovel.Periphery.LAS2.UI.Controls
{
    /// <summary>
    /// Interaction logic for Service.xaml
    /// </summary>
    public partial class Service : ITabControl
    {
        private LASDevice _sampler;
        /// <summary>
        /// The five motor checkboxes, which ResetCheckBoxes walks so that only one stays checked at
        /// a time.
        /// </summary>
        List<CheckBox> checkBoxList;

        private static readonly string ControlName = LasResources.Test_Service;

        public Service() 
        {
            InitializeComponent();
            DataContextChanged += LasService_DataContextChanged;
            // The start command's enabled state and action come from the two handlers attached
            // below; both its icons use the same resource.
            RunTestCommand = new PluginCommand
            {
                Icon = TryFindResource("PanelStartIcon") as Brush,
                DisabledIcon = TryFindResource("PanelStartIcon") as Brush,
                Name = LasResources.Diagnostics_Start
            };
            RunTestCommand.CanExecute += RunTestCanExecute;
            RunTestCommand.Execute += RunTestExecute;
            checkBoxList = new List<CheckBox> { xCheckBox, yCheckBox, extCheckBox, intCheckBox, sampleCheckBox };
        }

        public LASDevice Device { get; private set; }

        private void LasService_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any value that is not a LASDevice leaves Device null, which disables the start
            // command and makes the handlers below return early.
            Device = GroupEditDataGrid.GetValue(DataContext, "PeripheralDevice") as LASDevice;
        }

        private void RunTestExecute(IPluginCommand command, object obj)
        {
            RunTest();
        }

        private bool RunTestCanExecute(IPluginCommand command, object obj)
        {
            if (Device == null)
            {
                return false;
            }
            // The command is enabled only while the device's communication channel reports a
            // connection.
            bool connected = Device.Communication.Channel.IsConnected;    
            return connected;
        }

        private void RunTest()
        {
            var device = Device;

            if (device == null)
            {
                return;
            }

            // Init is always sent first. If the model has no Service object, the test itself is
            // skipped but Init has still gone out.
            device.CommandToManager(CommandId.Init, null);

            var service = Device?.LasModel?.Service;
            if (service != null)
            {
                // The payload order is ServiceMode, MotorTest, ValveTest, LightTest, the same
                // order SwitchMode uses for its four-byte array.
                Device.CommandToManager(CommandId.RunTest,
                    new[]
                    {
                        service.ServiceMode, service.MotorTest, service.ValveTest, service.LightTest
                    });
            }
        }

        public PluginCommand RunTestCommand { get; private set; }

        public PluginCommand RunDiagnostics { get; private set; }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return RunTestCommand;
                yield return RunDiagnostics;
            }
        }

        public string TabName
        {
            // With plugin name P, the tab reads as the Test_Service resource text followed by "
            // [P]".
            get { return $"{ControlName} [{Plugin.PluginName}]"; }
        }

        public VisibilityType VisibilityType
        {
            get
            {
                return VisibilityType.OnlyInAdminMode;
            }
        }

        Visibility ITabControl.Visibility
        {
            get
            {
                return Visibility;
            }
        }


        private void Current_Motor(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            var device = Device;
            if (device == null)
            {
                return;
            }
            var service = device.LasModel.Service;
            if (service == null)
            {
                return;
            }

            // Each motor checkbox maps to a MotorTest code from 0x01 (x) to 0x05 (sample), and the
            // other boxes are then unchecked. IsChecked is never read, so the code is set whenever
            // the handler runs for a box.
            if (Equals(checkBox, xCheckBox))
            {
                service.MotorTest = 0x01;
                ResetCheckBoxes(xCheckBox);
            }
            else if (Equals(checkBox, yCheckBox))
            {
                service.MotorTest = 0x02;
                ResetCheckBoxes(yCheckBox);
            }
            else if (Equals(checkBox, extCheckBox))
            {
                service.MotorTest = 0x03;
                ResetCheckBoxes(extCheckBox);
            }
            else if (Equals(checkBox, intCheckBox))
            {
                service.MotorTest = 0x04;
                ResetCheckBoxes(intCheckBox);
            }
            else if (Equals(checkBox, sampleCheckBox))
            {
                service.MotorTest = 0x05;
                ResetCheckBoxes(sampleCheckBox);
            }
        }

        private void ResetCheckBoxes(CheckBox currentCheckBox)
        {
            foreach (var checkBox in checkBoxList)
            {
                if (!Equals(checkBox, currentCheckBox))
                {
                    checkBox.IsChecked = false;
                }
            }
        }

        public bool IsChecked { get; set; }

        private void SwitchMode(object sender, RoutedEventArgs e)
        {
            var service = Device?.LasModel?.Service;
            if (service == null)
            {
                return;
            }

            // This flips the mode. When IsServiceMode reports true the code becomes 0x02,
            // otherwise 0x01, and a RunTest goes out at once with that code and zeros for the
            // motor, valve and light fields.
            if (IsServiceMode())
            {
                service.ServiceMode = 0x02;
            }
            else
            {
                service.ServiceMode = 0x01;
            }

            Device.CommandToManager(CommandId.RunTest, new byte[] { service.ServiceMode, 0x00, 0x00, 0x00 });
        }

        private bool IsServiceMode()
        {
            var service = Device.LasModel.Service;
            if (service == null)
            {
                return false;
            }
            // The device counts as in service mode when its status reports the Service state or
            // when the last code written is 0x01. Callers must ensure Device and its LasModel are
            // set, as SwitchMode does.
            return Device.LasModel.Status.DeviceState == (int)SamplerStateId.Service || service.ServiceMode == 0x01;
        }
    }
}
